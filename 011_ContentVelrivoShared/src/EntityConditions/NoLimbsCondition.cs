using Content.Shared.EntityConditions;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.EntityConditions;

/// <summary>
/// Checks if an entity has no limbs.
/// </summary>
public sealed partial class NoLimbsCondition : EntityConditionBase<NoLimbsCondition>
{
    public override string EntityConditionGuidebookText(IPrototypeManager prototype)
    {
        return string.Empty;
    }
}
