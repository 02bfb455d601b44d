/*
 * Evaluates WearingCondition for entities with an inventory, passing only when the condition's
 * slot holds an entity that matches its whitelist.
 */
using Content.Shared.EntityConditions;
using Content.Shared.EntityConditions.Conditions;
using Content.Shared.Inventory;
using Content.Shared.Whitelist;

namespace Content.Velrivo.Shared.EntityConditions;

public sealed class WearingEntityConditionSystem : EntityConditionSystem<InventoryComponent, WearingCondition>
{
    [Dependency]
    private readonly InventorySystem _inventory = default!;
    [Dependency]
    private readonly EntityWhitelistSystem _whitelist = default!;

    protected override void Condition(Entity<InventoryComponent> entity, ref EntityConditionEvent<WearingCondition> args)
    {
        // The && short-circuits, so slotEntity.Value is read only after a successful lookup; an
        // empty or absent slot gives false.
        args.Result = _inventory.TryGetSlotEntity(entity, args.Condition.Slot, out var slotEntity, entity.Comp) &&
                      _whitelist.IsWhitelistPass(args.Condition.Whitelist, slotEntity.Value);
    }
}
