using System.Numerics;
using Content.Server.NPC;
using Content.Server.NPC.HTN;
using Content.Server.NPC.HTN.PrimitiveTasks;
using Content.Server.NPC.Systems;
using Content.Shared.Examine;
using Robust.Shared.Map;
using Robust.Shared.Physics.Components;
using Robust.Shared.Timing;

namespace Content.Velrivo.Server.NPC.HTN.PrimitiveTasks.Operators;

/// <summary>
/// Pursues a target across lost line of sight, chasing the last known position.
/// </summary>
/// <remarks>
/// Works like the melee operator while the target is visible, but forgets it
/// after <see cref="LoseSightAfter"/> seconds out of view instead of releasing instantly.
/// While the target is out of view the position it was last seen at keeps being pursued;
/// once the trail runs cold the target is dropped and the task fails.
///
/// On losing the target this optionally records where it was probably heading, until when
/// it is remembered and that the memory is fresh, so other tasks can return to the trail.
/// </remarks>
public sealed partial class ChaseTargetOperator : HTNOperator, IHtnConditionalShutdown
{
    [Dependency] private readonly IEntityManager _entManager = default!;
    [Dependency] private readonly IGameTiming _timing = default!;

    private ExamineSystemShared _examine = default!;
    private NPCSteeringSystem _steering = default!;
    private SharedTransformSystem _transform = default!;

    /// <summary>
    /// Holder key for the time the target was last seen.
    /// </summary>
    private const string LastSeenTimeKey = "ChaseLastSeenTime";

    /// <summary>
    /// Holder key for the last known position.
    /// </summary>
    private const string LastSeenPositionKey = "ChaseLastSeenPosition";

    /// <summary>
    /// Holder key for the target's velocity, kept to lead <see cref="Prediction"/> off it.
    /// A target that strafes past a corner is not where it was last seen.
    /// </summary>
    private const string LastSeenVelocityKey = "ChaseLastSeenVelocity";

    /// <summary>
    /// Key written on losing the target; where to come back to.
    /// </summary>
    [DataField] public string? LostCoordinatesKey;

    /// <summary>
    /// Key written on losing the target; until when it is remembered.
    /// </summary>
    [DataField] public string? LostUntilKey;

    /// <summary>
    /// Key written on losing the target; whether there is still someone to look for.
    /// </summary>
    [DataField] public string? LostFreshKey;

    [DataField]
    public HTNPlanState ShutdownState { get; private set; } = HTNPlanState.PlanFinished;

    /// <summary>
    /// Blackboard key of the target being chased.
    /// </summary>
    [DataField]
    public string TargetKey = "Target";

    /// <summary>
    /// Blackboard key of the range at which the target counts as reached.
    /// </summary>
    [DataField]
    public string RangeKey = "MeleeRange";

    /// <summary>
    /// Seconds out of view before the target is dropped.
    /// </summary>
    [DataField]
    public float LoseSightAfter = 1.5f;

    /// <summary>
    /// Seconds of the target's last velocity to lead the remembered position by.
    /// </summary>
    [DataField]
    public float Prediction = 1.5f;

    /// <summary>
    /// Seconds the lost target is remembered.
    /// </summary>
    [DataField]
    public float Memory = 12f;

    public override void Initialize(IEntitySystemManager sysManager)
    {
        base.Initialize(sysManager);
        _examine = sysManager.GetEntitySystem<ExamineSystemShared>();
        _steering = sysManager.GetEntitySystem<NPCSteeringSystem>();
        _transform = sysManager.GetEntitySystem<SharedTransformSystem>();
    }

    public override void Startup(NPCBlackboard blackboard)
    {
        base.Startup(blackboard);

        if (!blackboard.TryGetValue<EntityUid>(TargetKey, out var target, _entManager))
            return;

        var owner = blackboard.GetValue<EntityUid>(NPCBlackboard.Owner);
        // Steering follows the target entity itself at zero offset, so it keeps moving with the
        // target while it is out of view.
        var steering = _steering.Register(owner, new EntityCoordinates(target, Vector2.Zero));
        // A missing range key gives 0, so the owner steers right onto the target.
        steering.Range = blackboard.GetValueOrDefault<float>(RangeKey, _entManager);

        // Starting the chase counts as a sighting, so the target gets the full grace
        // period before it is dropped.
        blackboard.SetValue(LastSeenTimeKey, _timing.CurTime);
    }

    public override HTNOperatorStatus Update(NPCBlackboard blackboard, float frameTime)
    {
        if (!blackboard.TryGetValue<EntityUid>(TargetKey, out var targetEntity, _entManager)
            || !_entManager.TryGetComponent(targetEntity, out TransformComponent? targetXForm))
        {
            return HTNOperatorStatus.Failed;
        }

        var owner = blackboard.GetValue<EntityUid>(NPCBlackboard.Owner);
        var now = _timing.CurTime;
        // A missing vision radius defaults to 0, leaving only the half-tile slack for sight.
        var visionRadius = blackboard.GetValueOrDefault<float>(blackboard.GetVisionRadiusKey(_entManager), _entManager);

        var targetPosition = _transform.GetMapCoordinates(targetEntity, targetXForm);

        // Seen means within sight and with nothing solid between owner and target, taken
        // from the same occlusion check the examine system uses, with half a tile of slack.
        if (_examine.InRangeUnOccluded(owner, targetEntity, visionRadius + 0.5f))
        {
            // Stamp before the range check so a target seen up close is still recorded.
            blackboard.SetValue(LastSeenTimeKey, now);
            blackboard.SetValue(LastSeenPositionKey, targetPosition);
            // Without a physics component the velocity is zero, so the predicted spot is just the
            // last seen position.
            blackboard.SetValue(LastSeenVelocityKey,
                _entManager.TryGetComponent(targetEntity, out PhysicsComponent? physics)
                    ? physics.LinearVelocity
                    : Vector2.Zero);

            var meleeRange = blackboard.GetValueOrDefault<float>(RangeKey, _entManager);
            var ownerCoordinates = _transform.GetMapCoordinates(owner);

            // A target on another map is never in reach, so the chase continues instead of
            // comparing positions across maps.
            if (ownerCoordinates.MapId != targetPosition.MapId
                || (targetPosition.Position - ownerCoordinates.Position).Length() >= meleeRange)
            {
                return HTNOperatorStatus.Continuing;
            }

            return HTNOperatorStatus.Finished;
        }

        // Out of sight. Keep pursuing where it was last seen until the trail goes
        // cold; only then is the target no longer something to chase.
        var lastSeen = blackboard.GetValueOrDefault<TimeSpan>(LastSeenTimeKey, _entManager);
        // Inclusive bound: last seen at 10.0s with LoseSightAfter 1.5 keeps chasing through 11.5s
        // and fails on the first update after. A missing timestamp defaults to zero, so the grace
        // period is already over.
        if ((now - lastSeen).TotalSeconds <= LoseSightAfter)
            return HTNOperatorStatus.Continuing;

        // Only a cold trail records a memory; a target that no longer exists or has no transform
        // fails earlier without one.
        Remember(blackboard, targetPosition, now);
        return HTNOperatorStatus.Failed;
    }

    /// <summary>
    /// Records that the target was just lost, so other tasks can come back to where
    /// it was last known to be.
    /// </summary>
    private void Remember(NPCBlackboard blackboard, MapCoordinates fallback, TimeSpan now)
    {
        // Without a coordinates key nothing is written, even if the until and fresh keys are set.
        if (LostCoordinatesKey == null)
            return;

        // Where it was last seen, ahead of it along the way it was going so the mob goes
        // where it is headed rather than where it stood.
        var last = blackboard.TryGetValue<MapCoordinates>(LastSeenPositionKey, out var seen, _entManager)
            ? seen
            : fallback;
        var velocity = blackboard.GetValueOrDefault<Vector2>(LastSeenVelocityKey, _entManager);
        // Example: last seen at (4, 2) moving at (2, 0) with Prediction 1.5 gives (7, 2), on the
        // same map.
        var predicted = new MapCoordinates(last.Position + velocity * Prediction, last.MapId);

        blackboard.SetValue(LostCoordinatesKey, _transform.ToCoordinates(predicted));

        // How long the memory lasts and that it is still fresh.
        if (LostUntilKey != null)
            blackboard.SetValue(LostUntilKey, now + TimeSpan.FromSeconds(Memory));
        if (LostFreshKey != null)
            blackboard.SetValue(LostFreshKey, true);
    }

    public void ConditionalShutdown(NPCBlackboard blackboard)
    {
        var owner = blackboard.GetValue<EntityUid>(NPCBlackboard.Owner);
        // Also runs when Startup returned early without registering.
        _steering.Unregister(owner);
    }
}
