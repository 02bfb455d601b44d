/*
 * Treats an entity as cuffed when its cuffable component reports at least one cuffed hand.
 */
using Content.Shared.Cuffs.Components;
using Content.Shared.EntityConditions;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.EntityConditions;

public sealed class CuffedEntityConditionSystem : EntityConditionSystem<CuffableComponent, CuffedCondition>
{
    protected override void Condition(Entity<CuffableComponent> entity, ref EntityConditionEvent<CuffedCondition> args)
    {
        // Partial cuffing counts: one restrained hand is enough.
        args.Result = entity.Comp.CuffedHandCount > 0;
    }
}
