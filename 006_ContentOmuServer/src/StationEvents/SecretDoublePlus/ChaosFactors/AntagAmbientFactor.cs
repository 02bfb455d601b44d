/*
 * Measures ongoing chaos from living antagonists and their unfinished objectives, so the caller
 * can add it over time. Initialize builds two lookup tables from one rates prototype: antag
 * prototype to presence entry, and objective component type to objective entry. Each time it runs,
 * the code walks every mind and skips any that is not a living antag. For each mind it adds the
 * matching role rates and the rates of its incomplete objectives. Each rate fades with a
 * time-decay multiplier counted from when that mind or objective was first seen.
 */
using System.Linq;
using Content.Omu.Shared.StationEvents.SecretDoublePlus;
using Content.Server.Administration.Logs;
using Content.Shared.Administration.Logs;
using Content.Shared.Database;
using Content.Shared.Ghost;
using Content.Shared.Mind;
using Content.Shared.Mobs.Systems;
using Content.Shared.Objectives.Systems;
using Content.Shared.Roles;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Timing;

namespace Content.Omu.Server.StationEvents.SecretDoublePlus.ChaosFactors;

public sealed partial class AntagAmbientFactor : ChaosFactor
{
    [Dependency] private readonly IAdminLogManager _adminLogger = default!;
    [Dependency] private readonly IComponentFactory _factory = default!;
    [Dependency] private readonly IEntityManager _entityManager = default!;
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly IPrototypeManager _proto = default!;

    /// <summary>
    /// Indexed once in Initialize, so later changes to the prototype are not picked up by an
    /// existing instance.
    /// </summary>
    [DataField]
    public ProtoId<AmbientAntagChaosRatesPrototype> ChaosRates;

    private MobStateSystem _mobs = default!;
    private SharedObjectivesSystem _objectives = default!;
    private SharedRoleSystem _roles = default!;

    /// <summary>
    /// Filled once in Initialize; several antags may point at the same shared entry.
    /// </summary>
    private readonly Dictionary<ProtoId<AntagPrototype>, PresenceChaosEntry> _presenceTypes = [];
    /// <summary>
    /// Keyed by runtime component type so that GetType() on an objective's components can be looked
    /// up directly.
    /// </summary>
    private readonly Dictionary<Type, ObjectiveChaosEntry> _objectiveTypes = [];

    /// <summary>
    /// Keyed by mind or objective entity. An entry is added on the first lookup, and this class
    /// never removes entries.
    /// </summary>
    private readonly Dictionary<EntityUid, TimeSpan> _firstSeen = [];

    public override void Initialize()
    {
        // Must run before the systems below are fetched, because base.Initialize injects the
        // dependency fields they rely on.
        base.Initialize();

        _mobs = _entityManager.System<MobStateSystem>();
        _objectives = _entityManager.System<SharedObjectivesSystem>();
        _roles = _entityManager.System<SharedRoleSystem>();

        var chaosRates = _proto.Index(ChaosRates);

        foreach (var presenceChaosEntry in chaosRates.Presence.Values)
        {
            foreach (var antag in presenceChaosEntry.Antags)
            {
                // Dictionary.Add throws if the same antag appears in two presence entries, so each
                // antag may be listed only once.
                _presenceTypes.Add(antag, presenceChaosEntry);
            }
        }

        foreach (var objectiveChaosEntry in chaosRates.Objectives.Values)
        {
            foreach (var objectiveComponent in objectiveChaosEntry.Components)
            {
                // Turns the configured component name into its registered Type, so it matches what
                // GetComponents returns.
                _objectiveTypes.Add(_factory.GetRegistration(objectiveComponent).Type, objectiveChaosEntry);
            }
        }
    }

    /// <summary>
    /// Returns a rate per second. ChaosFactor.CalculateTimeAdjustedChaos multiplies it by the
    /// elapsed seconds.
    /// </summary>
    protected override float CalculateChaos(ChaosContext context)
    {
        var totalChaos = 0f;
        var curTime = _timing.CurTime;

        // Check every living antag for chaos
        var mindQuery = _entityManager.EntityQueryEnumerator<MindComponent>();
        while (mindQuery.MoveNext(out var mindId, out var mind))
        {
            if (!IsLivingAntag((mindId, mind)))
                continue;

            totalChaos += CalculateChaosForRole((mindId, mind), curTime);

            // Also check their objectives for chaos
            totalChaos += mind.Objectives
                .Where(objective => !_objectives.IsCompleted(objective, (mindId, mind)))
                .Sum(objective => CalculateChaosForObjective(objective, curTime));
        }

        // Totals of zero or below are not logged.
        if (totalChaos > 0)
        {
            _adminLogger.Add(LogType.SecretDoublePlus,
                $"Antag Ambient Factor adding {totalChaos:chaos} chaos per second");
        }

        return totalChaos;
    }

    private float CalculateChaosForRole(Entity<MindComponent> mind,
        TimeSpan curTime)
    {
        var chaos = 0f;

        foreach (var role in _roles.MindGetAllRoleInfo(mind))
        {
            if (!_presenceTypes.TryGetValue(role.Prototype, out var chaosEntry))
                continue;

            // Keyed by the mind, so every matching role on one mind shares a single decay clock.
            var firstSeen = GetFirstSeen(mind, curTime);
            var multiplier = GetTimeDecayMultiplier(chaosEntry.Rates, firstSeen, curTime);

            var chaosMultiplied = chaosEntry.Rates.Chaos * multiplier;

            var typeLabel = chaosMultiplied < 0f ? SecretDoublePlusMetrics.Negative : SecretDoublePlusMetrics.Positive;
            // The metric is scaled by the configured Interval, not by the run time the base class
            // actually measures.
            SecretDoublePlusMetrics.AntagAmbientChaos.WithLabels(typeLabel, role.Prototype).Inc(MathF.Abs(chaosMultiplied) * Interval.TotalSeconds);

            chaos += chaosMultiplied;
        }

        return chaos;
    }

    private float CalculateChaosForObjective(EntityUid objective,
        TimeSpan curTime)
    {
        var chaos = 0f;

        // Every matching component adds its own rate. All of them share the objective's single
        // first-seen time.
        foreach (var component in _entityManager.GetComponents(objective))
        {
            if (!_objectiveTypes.TryGetValue(component.GetType(), out var chaosEntry))
                continue;

            var firstSeen = GetFirstSeen(objective, curTime);
            var multiplier = GetTimeDecayMultiplier(chaosEntry.Rates, firstSeen, curTime);

            var chaosMultiplied = chaosEntry.Rates.Chaos * multiplier;

            var typeLabel = chaosMultiplied < 0f ? SecretDoublePlusMetrics.Negative : SecretDoublePlusMetrics.Positive;
            SecretDoublePlusMetrics.AntagAmbientChaos.WithLabels(typeLabel, component.GetType().Name).Inc(MathF.Abs(chaosMultiplied) * Interval.TotalSeconds);

            chaos += chaosMultiplied;
        }

        return chaos;
    }

    /// <summary>
    /// Returns false for non-antags, minds without a body, incapacitated or invalid mobs, and
    /// ghosts.
    /// </summary>
    private bool IsLivingAntag(Entity<MindComponent> mind)
    {
        // Must be an antag and must have a body
        if (!_roles.MindIsAntagonist(mind) || mind.Comp.OwnedEntity is not { } owned)
            return false;

        // Must be actively playing (crude dead/won check)
        if (_mobs.IsIncapacitated(owned) || _mobs.IsInvalidState(owned))
            return false;

        // Must be a real antag (no ghosts)
        if (_entityManager.HasComponent<GhostComponent>(owned))
            return false;

        return true;
    }

    /// <summary>
    /// The clock starts at the first time this factor asks about the entity, not when the entity
    /// was created.
    /// </summary>
    private TimeSpan GetFirstSeen(EntityUid id, TimeSpan curTime)
    {
        if (_firstSeen.TryGetValue(id, out var time))
            return time;

        _firstSeen[id] = curTime;
        return curTime;
    }

    /// <summary>
    /// Example: ExpectedTime 10 min, DecayPeriod 5 min, first seen at 0. At 12.5 min, decayTime is
    /// 2.5 min, the fraction is 0.5 and the multiplier is 0.5. From 15 min on it is 0.
    /// </summary>
    private float GetTimeDecayMultiplier(AmbientChaos ambient, TimeSpan firstSeen, TimeSpan curTime)
    {
        // A zero ExpectedTime turns decay off entirely, and the full rate holds until the expected
        // time has passed.
        if (ambient.ExpectedTime == TimeSpan.Zero || firstSeen + ambient.ExpectedTime >= curTime)
            return 1f;

        var decayTime = curTime - ambient.ExpectedTime - firstSeen;

        // A zero DecayPeriod gives a fraction of 1, so the rate drops straight to 0 once
        // ExpectedTime has passed.
        var decayFraction = ambient.DecayPeriod != TimeSpan.Zero ? decayTime / ambient.DecayPeriod : 1;

        return (1f - Math.Clamp((float) decayFraction, 0f, 1f));
    }
}
