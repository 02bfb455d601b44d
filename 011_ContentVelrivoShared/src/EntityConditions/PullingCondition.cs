/*
 * Lets a condition test what an entity is dragging. PullingEntityConditionSystem takes the
 * puller's current target and evaluates the nested Conditions against it through the shared
 * conditions system.
 */
using Content.Shared.EntityConditions;
using Content.Shared.Movement.Pulling.Components;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.EntityConditions;

/// <summary>
/// Checks if the entity is pulling and the pulled entity meets the given conditions.
/// </summary>
public sealed partial class PullingCondition : EntityConditionBase<PullingCondition>
{
    [DataField]
    public EntityCondition[]? Conditions;

    public override string EntityConditionGuidebookText(IPrototypeManager prototype)
    {
        return string.Empty;
    }
}

public sealed class PullingEntityConditionSystem : EntityConditionSystem<PullerComponent, PullingCondition>
{
    [Dependency] private readonly SharedEntityConditionsSystem _conditions = default!;
    protected override void Condition(Entity<PullerComponent> entity, ref EntityConditionEvent<PullingCondition> args)
    {
        // When nothing is pulled, the pattern match fails and the result is false. The &&
        // short-circuits, so the nested conditions are only evaluated against an actual pulled
        // entity.
        args.Result = entity.Comp.Pulling is {} uid && _conditions.TryConditions(uid, args.Condition.Conditions);
    }
}
