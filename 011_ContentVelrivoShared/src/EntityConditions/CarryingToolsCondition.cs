/*
 * Data for a tool condition listing tool qualities that carried items must together provide; it
 * gives no guidebook text.
 */
using Content.Shared.Tools;
using Content.Shared.EntityConditions;
using Robust.Shared.Prototypes;
using System.Collections.Generic;
using Robust.Shared.Serialization.Manager.Attributes;
using System;
namespace Content.Velrivo.Shared.EntityConditions
{
    public sealed partial class CarryingToolsCondition : EntityConditionBase<CarryingToolsCondition>
    {
        public override string EntityConditionGuidebookText(IPrototypeManager prototype) => String.Empty;

        /// <summary>
        /// Duplicates are harmless, since the system copies this list into a set.
        /// </summary>
        [DataField(required: true)]
        public List<ProtoId<ToolQualityPrototype>> Qualities = new();
    }
}
