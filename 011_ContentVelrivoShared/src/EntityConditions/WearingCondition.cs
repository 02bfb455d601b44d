using Content.Shared.EntityConditions;
using Content.Shared.Whitelist;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.EntityConditions;

/// <summary>
/// Condition that checks the entity's slots for a specific item.
/// </summary>
public sealed partial class WearingCondition : EntityConditionBase<WearingCondition>
{
    /// <summary>
    /// The slot to check
    /// </summary>
    [DataField(required: true)]
    public string Slot = string.Empty;

    /// <summary>
    /// The whitelist for what can be in this slot
    /// </summary>
    [DataField(required: true)]
    public EntityWhitelist Whitelist = new();

    /// <summary>
    /// Only the slot and whitelist are data here; the check itself runs elsewhere through the
    /// EntityConditionBase pattern, so this type carries no logic.
    /// </summary>
    public override string EntityConditionGuidebookText(IPrototypeManager prototype)
    {
        // Empty text adds nothing to guidebook descriptions.
        return string.Empty;
    }
}
