using Content.Velrivo.Common.StationEvents.SecretPlus;
using Content.Velrivo.Server.StationEvents.Metric;
using Content.Shared.Chat;
using Content.Shared.Roles;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Server.StationEvents.Components;

/// <summary>
/// Defines a phase of the current story.
/// The result of the round's vote sets Active.Chaos to some amount, above 0%.
/// When Active.Chaos is above 100%, the next prototype based on
/// the Goal, Escalation, and End metrics is run.
/// </summary>
[Prototype, DataDefinition]
public sealed partial class StoryBeatPrototype : IPrototype
{
    /// <summary>
    /// Filled from the prototype's id in game data. Other beats point at it through OnWorse and
    /// OnBetter.
    /// </summary>
    [ViewVariables, IdDataField]
    public string ID { get; private set; } = string.Empty;

    /// <summary>
    /// Has no default, so it stays null when the data leaves it out.
    /// </summary>
    [DataField]
    public string Description;

    /// <summary>
    /// The beat if the chaos in this beat exceeds 100
    /// </summary>
    [DataField]
    public ProtoId<StoryBeatPrototype>? OnWorse;

    /// <summary>
    /// The beat if chaos is reduced to 0 or below
    /// </summary>
    [DataField]
    public ProtoId<StoryBeatPrototype>? OnBetter;

    [DataField]
    public bool AllowReinforcements;

    /// <summary>
    /// If true, events that are always calm are allowed
    /// </summary>
    [DataField]
    public bool AllowCalmEvents = true;

    /// <summary>
    /// If true, the crew cannot suppress the random events.
    /// </summary>
    [DataField]
    public bool HelpOnly;

    /// <summary>
    /// The beat length bounds are in seconds. 60 * 8 gives 480, so with MaxSecs the default beat
    /// lasts 8 to 20 minutes.
    /// </summary>
    [DataField]
    public float MinSecs = 60f * 8f;

    /// <summary>
    /// 60 * 20 gives 1200 seconds, the upper bound paired with MinSecs.
    /// </summary>
    [DataField]
    public float MaxSecs = 60f * 20f;

    /// <summary>
    /// The gap between random events is in seconds. The defaults span 120 (2 minutes) to 360 (6
    /// minutes).
    /// </summary>
    [DataField]
    public float EventDelayMin = 60f * 2f;

    /// <summary>
    /// 60 * 6 gives 360 seconds, the longest default gap, paired with EventDelayMin.
    /// </summary>
    [DataField]
    public float EventDelayMax = 60f * 6f;

    /// <summary>
    /// How many events to run at most.
    /// </summary>
    [DataField]
    public int RandomEventLimit = 3;

    /// <summary>
    /// How many random events are allowed that reduce station value, like clown room and vending machine incident.
    /// </summary>
    [DataField]
    public int MaxDestruction = 1;

    /// <summary>
    /// List of departments of which all of their management / head roles need to be alive.
    /// </summary>
    [DataField]
    public HashSet<ProtoId<DepartmentPrototype>> RequiredDepartments = new();

    /// <summary>
    /// List of EventTypes that are undesirable in this story beat.
    /// </summary>
    [DataField]
    public HashSet<ProtoId<EventTypePrototype>> BlockedEventTypes = new();

    /// <summary>
    /// Percent of "bad" the crew needs to cause to make the next beat worse
    /// </summary>
    [DataField]
    public ChaosMetrics Goal = new() { Good = 20, Bad = 35 };

    /// <summary>
    /// How much the initial bad percent of crew good vs bad actions
    /// changes per good or bad action when random events are initially running
    /// </summary>
    [DataField]
    public ChaosMetrics Escalation = new() { Good = 4f / 40f, Bad = 2f / 40f };

    /// <summary>
    /// How much killing something, permanently damaging the station, etc scales...
    /// </summary>
    [DataField]
    public ChaosMetrics EndIfAnyWorse = new() { Good = 4f / 40f, Bad = 2f / 40 };

    /// <summary>
    /// How much doing good stuff scales...
    /// </summary>
    [DataField]
    public ChaosMetrics EndIfAllBetter = new() { Good = 4f / 40f, Bad = 2f / (1.5f * 40) };
}
