/*
 * Data for a carrying condition: one entity whitelist loaded from prototypes, with no guidebook
 * text.
 */
using Content.Shared.EntityConditions;
using Content.Shared.Whitelist;
using Robust.Shared.Serialization.Manager.Attributes;
using System;
using Robust.Shared.Prototypes;
namespace Content.Velrivo.Shared.EntityConditions
{
    public sealed partial class CarryingCondition : EntityConditionBase<CarryingCondition>
    {
        public override string EntityConditionGuidebookText(IPrototypeManager prototype) => String.Empty;

        /// <summary>
        /// Required: each prototype using this condition must supply a whitelist.
        /// </summary>
        [DataField(required: true)]
        public EntityWhitelist Whitelist = new();
    }
}
