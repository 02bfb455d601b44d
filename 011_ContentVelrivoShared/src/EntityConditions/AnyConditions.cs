/*
 * Declares a condition that holds nested conditions, and a system that evaluates it by passing the
 * whole array to the shared conditions system's TryAnyCondition and storing that verdict as the
 * result.
 */
using System.Diagnostics.CodeAnalysis;
using Content.Shared.EntityConditions;
using JetBrains.Annotations;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.EntityConditions;

public sealed partial class AnyCondition : EntityConditionBase<AnyCondition>
{
    /// <summary>
    /// Required in data, so the empty default only initialises the field.
    /// </summary>
    [DataField(required: true)]
    public EntityCondition[] Conditions = [];

    public override string EntityConditionGuidebookText(IPrototypeManager prototype)
    {
        // No guidebook text is produced.
        return string.Empty;
    }
}

[UsedImplicitly]
public sealed partial class AnyEntityConditionSystem : EntityConditionSystem<TransformComponent, AnyCondition>
{
    [Dependency] private readonly SharedEntityConditionsSystem _conditions = default!;

    protected override void Condition(Entity<TransformComponent> entity, ref EntityConditionEvent<AnyCondition> args)
    {
        args.Result = _conditions.TryAnyCondition(entity, args.Condition.Conditions);
    }
}
