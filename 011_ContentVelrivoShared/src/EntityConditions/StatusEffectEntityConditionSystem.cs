/*
 * Evaluates StatusEffectCondition for entities carrying a StatusEffectContainerComponent, setting
 * the condition's result to whether the entity currently has the status effect prototype the
 * condition names.
 */
using Content.Shared.EntityConditions;
using Content.Shared.StatusEffectNew;
using Content.Shared.StatusEffectNew.Components;

namespace Content.Velrivo.Shared.EntityConditions;

public sealed class StatusEffectEntityConditionSystem : EntityConditionSystem<StatusEffectContainerComponent, StatusEffectCondition>
{
    [Dependency]
    private readonly StatusEffectsSystem _statusEffects = default!;

    protected override void Condition(Entity<StatusEffectContainerComponent> entity, ref EntityConditionEvent<StatusEffectCondition> args)
    {
        args.Result = _statusEffects.HasStatusEffect(entity, args.Condition.Effect);
    }
}
