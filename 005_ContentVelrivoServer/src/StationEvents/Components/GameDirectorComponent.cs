using Content.Velrivo.Server.StationEvents.Metric;
using Content.Shared.Roles;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;

namespace Content.Velrivo.Server.StationEvents.Components;

/// <summary>
///     State of the game director, which dynamically schedules station events based on player activity and stress.
/// </summary>
[RegisterComponent]
public sealed partial class GameDirectorComponent : Component
{
    /// <summary>
    ///     When next event will happen
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer))]
    public TimeSpan TimeNextEvent = TimeSpan.Zero;

    /// <summary>
    /// Nullable with no default, so data that lists no stories leaves this null rather than empty.
    /// Any reader has to handle both cases.
    /// </summary>
    [DataField] public ProtoId<StoryPrototype>[]? Stories; // List of stories to push

    /// <summary>
    ///     Current session metrics and stress levels used by the Game Director.
    /// </summary>
    [DataField, ViewVariables(VVAccess.ReadOnly)]
    public ChaosMetrics CurrentChaos = new();

    /// <summary>
    ///     Session-level chaos snapshot aggregated at the start of the current beat.
    /// </summary>
    [DataField, ViewVariables(VVAccess.ReadOnly)]
    public ChaosMetrics BeatStartChaos = new();

    /// <summary>
    ///     Currently active story.
    /// </summary>
    [ViewVariables(VVAccess.ReadOnly)]
    public ProtoId<StoryPrototype> CurrentStoryName;

    /// <summary>
    ///     Currently active beat within the active story.
    /// </summary>
    [ViewVariables(VVAccess.ReadOnly)]
    public ProtoId<StoryBeatPrototype>? CurrentBeat;

    /// <summary>
    ///     Remaining (unvisited) beats of the current story.
    /// </summary>
    [DataField]
    public List<ProtoId<StoryBeatPrototype>> RemainingBeats = [];

    /// <summary>
    /// Start time of the current beat, the same moment BeatStartChaos is snapshotted for. Like the
    /// other timestamps here, it is saved as an offset from the current game time, so a reloaded
    /// save keeps how long the beat has already run.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer))]
    public TimeSpan BeatStart = TimeSpan.Zero;

    /// <summary>
    ///     Beat used when no story beat is available.
    /// </summary>
    [DataField]
    public ProtoId<StoryBeatPrototype> FallbackBeatName = "Peace";

    /// <summary>
    /// Starts empty and is filled only from data. Unlike FiredEvents, it is a DataField, so it is
    /// saved with the component.
    /// </summary>
    [DataField] public List<PossibleEvent> PossibleEvents = [];

    /// <summary>
    ///     Recently fired events used to suppress the same event firing twice in close succession.
    /// </summary>
    [ViewVariables]
    public List<FiredEvent> FiredEvents = [];

    /// <summary>
    /// Defaults to off and is read from data, like NoRoundstartAntags below.
    /// </summary>
    [DataField] public bool DualAntags = false;
    /// <summary>
    ///     Per-story flag disabling roundstart antags.
    /// </summary>
    [DataField]
    public bool NoRoundstartAntags;

    /// <summary>
    ///     How long a rule stays in the gathering window after it is picked before the next roll reconsiders the pool.
    /// </summary>
    [DataField]
    public TimeSpan PendingDuration = TimeSpan.FromMinutes(10);

    /// <summary>
    ///     Time window during which a previously-fired event still receives repetition suppression.
    /// </summary>
    [DataField]
    public TimeSpan RepeatWindow = TimeSpan.FromMinutes(20);

    /// <summary>
    ///     Weight multiplier applied to events that already fired within <see cref="RepeatWindow"/>.
    /// </summary>
    [DataField]
    public float RepeatFactor = 0.2f;

    /// <summary>
    ///     Spendable destruction/attack budget the director holds for scheduling potentially hostile events.
    /// </summary>
    [DataField, ViewVariables(VVAccess.ReadWrite)]
    public float DestructionBudget;

    /// <summary>
    ///     Maximum value <see cref="DestructionBudget"/> can recharge toward.
    /// </summary>
    [DataField]
    public float MaxDestructionBudget = 3f;

    /// <summary>
    ///     Budget units recharged per in-game minute.
    /// </summary>
    [DataField]
    public float DestructionRegenPerMinute = 0.1f;

    /// <summary>
    ///     When the destruction budget was last updated.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer))]
    public TimeSpan LastBudgetUpdate;

    /// <summary>
    ///     Player count the pacing is tuned for; equals a 1.0x interval multiplier.
    /// </summary>
    [DataField]
    public int ReferencePlayers = 50;

    /// <summary>
    ///     Lower bound applied to the population-derived interval scale.
    /// </summary>
    [DataField]
    public float MinPopulationScale = 0.5f;

    /// <summary>
    ///     Upper bound applied to the population-derived interval scale.
    /// </summary>
    [DataField]
    public float MaxPopulationScale = 1.5f;

    /// <summary>
    ///     Metrics scaled by the population-derived factor.
    /// </summary>
    [DataField]
    public HashSet<ChaosMetric> PopulationScaledMetrics =
    [
        ChaosMetric.Cruelty,
        ChaosMetric.AdminSignals,
        ChaosMetric.Events,
        ChaosMetric.Spikes,
        ChaosMetric.Confidence,
        ChaosMetric.Uncertainty
    ];

    /// <summary>
    ///     Beat entered when a story reaches its denouement.
    /// </summary>
    [DataField]
    public ProtoId<StoryBeatPrototype>? DenouementBeat = "Denouement";

    /// <summary>
    ///     Departments whose members count as responders for each chaos metric.
    /// </summary>
    [DataField]
    public Dictionary<ChaosMetric, ProtoId<DepartmentPrototype>> Responders = new()
    {
        { ChaosMetric.CrewDead, "Engineering"},
        { ChaosMetric.CrewMissing, "Engineering"},
        { ChaosMetric.Cruelty, "Security" },
        { ChaosMetric.ThreatLevel, "Science" },
    };

    /// <summary>
    ///     Responders required for a reinforcement event to fire.
    /// </summary>
    [DataField]
    public int MinResponders = 1;

    /// <summary>
    ///     Minimum time between reinforcement events.
    /// </summary>
    [DataField]
    public TimeSpan ReinforcementCooldown = TimeSpan.FromMinutes(15);
    /// <summary>
    /// A separate timer from ReinforcementCooldown, paired with LastHelp the way that one pairs
    /// with LastReinforcement. At 12 minutes against 15, help can come due again before
    /// reinforcements do. For example, with LastHelp at 30:00 the next help is no earlier than
    /// 42:00.
    /// </summary>
    [DataField]
    public TimeSpan HelpCooldown = TimeSpan.FromMinutes(12);

    /// <summary>
    ///     When the last reinforcement event fired.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer))]
    public TimeSpan LastReinforcement;

    /// <summary>
    ///     When the last help event fired.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer))]
    public TimeSpan LastHelp;

    /// <summary>
    ///     Chance of an antagless round.
    /// </summary>
    [DataField]
    public float AntaglessChance = 0;

    /// <summary>
    ///     Stories used for rounds without roundstart antags.
    /// </summary>
    [DataField]
    public List<ProtoId<StoryPrototype>> AntaglessStories = [];

    /// <summary>
    ///     Stories that open with a roundstart antag beat.
    /// </summary>
    [ViewVariables]
    public List<ProtoId<StoryPrototype>> OpeningStories = [];

    /// <summary>
    ///     Antag prototypes eligible to spawn as roundstart initiators for the current round.
    /// </summary>
    [ViewVariables]
    public List<EntProtoId> RoundstartAntags = [];

    /// <summary>
    ///     Delay before retrying a pick when no eligible rule is available.
    /// </summary>
    [DataField]
    public TimeSpan NoEventRetryDelay = TimeSpan.FromSeconds(60);

    /// <summary>
    /// ProtoId holds only the id string, so the default "GameDirector" must name an existing
    /// weighted random prototype. The type is written in full because this file has no using for
    /// Content.Shared.Random.
    /// </summary>
    [DataField]
    public ProtoId<Content.Shared.Random.WeightedRandomPrototype> RoundStartAntagsWeightTable = "GameDirector";
}
