/*
 * Answers species conditions for humanoids by checking whether the entity's appearance species is
 * in the condition's Species collection.
 */
using Content.Shared.EntityConditions;
using Content.Shared.Humanoid;

namespace Content.Velrivo.Shared.EntityConditions;

public sealed class SpeciesEntityConditionSystem : EntityConditionSystem<HumanoidAppearanceComponent, SpeciesCondition>
{
    protected override void Condition(Entity<HumanoidAppearanceComponent> entity, ref EntityConditionEvent<SpeciesCondition> args)
    {
        args.Result = args.Condition.Species.Contains(entity.Comp.Species);
    }
}
