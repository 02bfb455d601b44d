/*
 * Passes when items carried by a hands-bearing entity, nested container contents included,
 * together provide every listed tool quality; the qualities need not come from the same item.
 */
using System.Collections.Generic;
using Content.Shared.EntityConditions;
using Content.Shared.Hands.Components;
using Content.Shared.Tools;
using Content.Shared.Tools.Components;
using Content.Shared.Tools.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.EntityConditions;

public sealed class CarryingToolsEntityConditionSystem : EntityConditionSystem<HandsComponent, CarryingToolsCondition>
{
    [Dependency] private readonly CarriedItemsSystem _carried = default!;
    [Dependency] private readonly SharedToolSystem _tool = default!;

    protected override void Condition(Entity<HandsComponent> entity, ref EntityConditionEvent<CarryingToolsCondition> args)
    {
        // Remove any required qualities and return when empty
        var required = new HashSet<ProtoId<ToolQualityPrototype>>(args.Condition.Qualities);

        foreach (var item in _carried.GetCarriedItems(entity))
        {
            // Strikes every quality this item has, so one multi-quality item can clear several at
            // once.
            required.RemoveWhere(quality => _tool.HasQuality(item, quality));
            if (required.Count == 0) // If the set is empty, all qualities are fulfilled. No need to keep checking.
                break;
        }

        // An empty Qualities list passes even when nothing is carried.
        args.Result = required.Count == 0;
    }
}
