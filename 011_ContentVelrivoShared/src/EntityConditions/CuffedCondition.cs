/*
 * Declares a condition that an entity is cuffed, with an empty string as its guidebook text.
 */
using Content.Shared.EntityConditions;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.EntityConditions;

/// <summary>
/// An entity is cuffed.
/// </summary>
public sealed partial class CuffedCondition : EntityConditionBase<CuffedCondition>
{
    public override string EntityConditionGuidebookText(IPrototypeManager prototype) =>
        string.Empty;
}
