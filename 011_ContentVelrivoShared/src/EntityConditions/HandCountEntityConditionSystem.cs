/*
 * Checks an entity's hand count against the bounds set in a condition.
 */
using Content.Shared.EntityConditions;
using Content.Shared.Hands.Components;

namespace Content.Velrivo.Shared.EntityConditions;

public sealed class HandCountEntityConditionSystem : EntityConditionSystem<HandsComponent, HandCountCondition>
{
    protected override void Condition(Entity<HandsComponent> entity, ref EntityConditionEvent<HandCountCondition> args)
    {
        // Both bounds are inclusive: with Min 2 and Max 2, a count of 2 passes, while 1 or 3
        // fails.
        args.Result = entity.Comp.Count >= args.Condition.Min && entity.Comp.Count <= args.Condition.Max;
    }
}
