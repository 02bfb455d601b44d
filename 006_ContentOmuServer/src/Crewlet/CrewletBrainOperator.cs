/*
 * Hands an NPC's thinking to CrewletBrainSystem: startup begins thinking for the blackboard owner,
 * each update calls Think, and task shutdown stops it. Two record structs carry data, one naming a
 * reagent quantity in a named solution, the other bundling a habit key, entities, ticks and tool
 * details.
 */
using Content.Velrivo.Maths.FixedPoint;
using Content.Server.NPC;
using Content.Server.NPC.HTN;
using Content.Server.NPC.HTN.PrimitiveTasks;
using Content.Shared.Chemistry.Reagent;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Crewlet;

public sealed class CrewletBrainOperator : HTNOperator
{
    private CrewletBrainSystem _brain = default!;

    public override void Initialize(IEntitySystemManager sysManager)
    {
        base.Initialize(sysManager);
        // Resolved once here and used by Startup, Update and TaskShutdown, so Initialize must run
        // first.
        _brain = sysManager.GetEntitySystem<CrewletBrainSystem>();
    }

    public override void Startup(NPCBlackboard blackboard)
    {
        base.Startup(blackboard);
        _brain.StartThinking(blackboard.GetValue<EntityUid>(NPCBlackboard.Owner));
    }

    public override HTNOperatorStatus Update(NPCBlackboard blackboard, float frameTime)
    {
        _brain.Think(blackboard.GetValue<EntityUid>(NPCBlackboard.Owner));
        // Always Continuing, so the operator never ends itself; only HTN task shutdown stops
        // thinking.
        return HTNOperatorStatus.Continuing;
    }

    public override void TaskShutdown(NPCBlackboard blackboard, HTNOperatorStatus status)
    {
        base.TaskShutdown(blackboard, status);
        _brain.StopThinking(blackboard.GetValue<EntityUid>(NPCBlackboard.Owner));
    }
}

[DataRecord]
public record struct CrewletToolReagent(
    string Solution,
    ProtoId<ReagentPrototype> Reagent,
    FixedPoint2 Quantity
);

public record struct CrewletWatch(
    CrewletHabitKey Key,
    EntityUid Owner,
    EntityUid Target,
    bool Expendable,
    bool Risky,
    CrewletFacts Facts,
    GameTick Tick,
    TimeSpan Seen,
    CrewletToolState ToolState,
    EntProtoId? Form,
    EntityUid? Tool,
    GameTick Made
)
{
    /// <summary>
    /// These start at their defaults in every new watch; being struct fields, edits to a copy don't
    /// reach the stored watch.
    /// </summary>
    public CrewletWatchState State = CrewletWatchState.Seen;
    public BoundUserInterfaceMessage? Press = default;
    public bool Handled = false;
    public ushort DoAfter = 0;
    public TimeSpan CheckAt = default;
}
