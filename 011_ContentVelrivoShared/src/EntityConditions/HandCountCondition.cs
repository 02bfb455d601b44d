using Content.Shared.EntityConditions;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.EntityConditions;

/// <summary>
/// Passes when the entity has between <see cref="Min"/> and <see cref="Max"/> hands.
/// </summary>
public sealed partial class HandCountCondition : EntityConditionBase<HandCountCondition>
{
    [DataField]
    public int Min;

    [DataField]
    public int Max = int.MaxValue;

    public override string EntityConditionGuidebookText(IPrototypeManager prototype) => string.Empty;
}
