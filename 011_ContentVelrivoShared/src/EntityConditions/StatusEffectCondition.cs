using Content.Shared.EntityConditions;
using Content.Shared.StatusEffectNew;
using Content.Shared.StatusEffectNew.Components;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.EntityConditions;

/// <summary>
/// Checks that the entity has a certain status effect.
/// </summary>
public sealed partial class StatusEffectCondition : EntityConditionBase<StatusEffectCondition>
{
    /// <summary>
    /// Status effects are entities, so the effect is named by entity prototype ID.
    /// </summary>
    [DataField(required: true)]
    public EntProtoId Effect;

    public override string EntityConditionGuidebookText(IPrototypeManager prototype)
    {
        // These conditions give no guidebook text.
        return string.Empty;
    }
}
