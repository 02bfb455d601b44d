/*
 * Lets effect conditions test whether an entity is burning. OnFireCondition carries no settings,
 * and its system answers the condition by reading the burning flag from the entity's
 * FlammableComponent.
 */
using Content.Shared.Atmos.Components;
using Content.Shared.EntityConditions;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.EntityConditions;

/// <summary>
/// Checks if entity is on fire.
/// </summary>
public sealed partial class OnFireCondition : EntityConditionBase<OnFireCondition>
{
    public override string EntityConditionGuidebookText(IPrototypeManager prototype)
    {
        return string.Empty;
    }
}

public sealed class OnFireEntityConditionSystem : EntityConditionSystem<FlammableComponent, OnFireCondition>
{
    protected override void Condition(Entity<FlammableComponent> entity, ref EntityConditionEvent<OnFireCondition> args)
    {
        // The result mirrors the component's current OnFire flag at evaluation time.
        args.Result = entity.Comp.OnFire;
    }
}
