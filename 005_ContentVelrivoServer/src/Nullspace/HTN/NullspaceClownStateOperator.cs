using Content.Velrivo.Shared.Nullspace;
using Content.Server.NPC;
using Content.Server.NPC.HTN;
using Content.Server.NPC.HTN.PrimitiveTasks;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Timing;

namespace Content.Velrivo.Server.Nullspace.HTN;

/// <summary>
/// Sets the nullspace clown state of an entity, and plays a stinger if successful.
/// </summary>
[HasDependencies]
public sealed partial class NullspaceClownStateOperator : HTNOperator
{
    [Dependency] private readonly IEntityManager _entManager = default!;
    [Dependency] private readonly IGameTiming _timing = default!;

    private NullspaceSystem _nullspace = default!;

    private static readonly TimeSpan StingerCooldown = TimeSpan.FromSeconds(30);

    [DataField]
    public string TargetKey = "Target";

    [DataField(required: true)]
    public NullspaceClownState State;

    public override void Initialize(IEntitySystemManager sysManager)
    {
        base.Initialize(sysManager);
        _nullspace = sysManager.GetEntitySystem<NullspaceSystem>();
    }

    public override void Startup(NPCBlackboard blackboard)
    {
        base.Startup(blackboard);

        // I know this is super cursed but we want to do ALL of this (silence clown + catch) on NPC timer not FixedUpdate
        // AND we emit event from this for stinger which would cause chaos anywhere else
        var owner = blackboard.GetValue<EntityUid>(NPCBlackboard.Owner);
        var time = blackboard.GetValueOrDefault<TimeSpan>("SpawnTime", _entManager);
        EntityUid? target = null;
        if (State == NullspaceClownState.Opposite &&
            blackboard.TryGetValue(TargetKey, out EntityUid targetEnt, _entManager))
        {
            target = targetEnt;
        }

        // Only the Opposite state with a target on the blackboard can play the stinger; any other
        // state, or a failed state change, stops here.
        if (!_nullspace.SetClownState(owner, State, time, target) || target is not {} ent)
            return;

        var now = _timing.CurTime;
        // The cooldown is per NPC because the time is kept on its own blackboard. The check is
        // inclusive: with the last stinger at 100s, a call at 130s is skipped and a later one
        // plays.
        if (blackboard.TryGetValue("LastStinger", out TimeSpan last, _entManager) &&
            now - last <= StingerCooldown)
        {
            return;
        }

        blackboard.SetValue("LastStinger", now);
        _nullspace.Stinger(ent);
    }

    public override HTNOperatorStatus Update(NPCBlackboard blackboard, float frameTime)
    {
        // All work happens in Startup, so the operator finishes on its first update.
        return HTNOperatorStatus.Finished;
    }
}
