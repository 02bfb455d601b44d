// Stand-in for the base game's inventory: Content.Shared.Inventory. Each slot is a container slot of the wearer.
using System.Diagnostics.CodeAnalysis;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Inventory.Events;
using Robust.Shared.Containers;

namespace Content.Shared.Inventory
{
    [RegisterComponent]
    public sealed partial class InventoryComponent : Component
    {
        /// <summary>Slot names; each is a container slot of the same name.</summary>
        [DataField] public List<string> Slots = new();
    }

    public class InventorySystem : EntitySystem
    {
        [Dependency] private readonly SharedContainerSystem _container = default!;
        [Dependency] private readonly SharedHandsSystem _hands = default!;

        /// <summary>Puts the item in the slot and raises <see cref="DidEquipEvent"/> on the wearer.</summary>
        public bool TryEquip(EntityUid uid, EntityUid item, string slot, InventoryComponent? inventory = null)
        {
            if (!Resolve(uid, ref inventory) || !inventory.Slots.Contains(slot)
                || !_container.Insert(item, _container.EnsureContainer<ContainerSlot>(uid, slot)))
                return false;
            RaiseLocalEvent(uid, new DidEquipEvent(uid, item, slot));
            return true;
        }

        /// <summary>Takes the item out of the slot and raises <see cref="DidUnequipEvent"/> on the wearer.</summary>
        public bool TryUnequip(EntityUid uid, string slot)
        {
            if (!TryGetSlotEntity(uid, slot, out var item) || !_container.TryRemoveFromContainer(item.Value))
                return false;
            RaiseLocalEvent(uid, new DidUnequipEvent(uid, item.Value, slot));
            return true;
        }

        public bool TryGetSlotEntity(EntityUid uid, string slot, [NotNullWhen(true)] out EntityUid? entity, InventoryComponent? inventory = null)
        {
            entity = null;
            if (!Resolve(uid, ref inventory, false) || !inventory.Slots.Contains(slot) || !_container.TryGetContainer(uid, slot, out var container))
                return false;
            entity = container.ContainedEntities.Count > 0 ? container.ContainedEntities[0] : null;
            return entity != null;
        }

        public InventorySlotEnumerator GetSlotEnumerator(Entity<InventoryComponent?> ent)
        {
            var items = new List<EntityUid>();
            if (TryComp(ent, out InventoryComponent? inventory))
            {
                foreach (var slot in inventory.Slots)
                {
                    if (TryGetSlotEntity(ent, slot, out var item, inventory))
                        items.Add(item.Value);
                }
            }

            return new InventorySlotEnumerator(items);
        }

        /// <summary>Held items first, then worn ones.</summary>
        public IEnumerable<EntityUid> GetHandOrInventoryEntities(EntityUid user)
        {
            foreach (var held in _hands.EnumerateHeld(user))
                yield return held;
            var slots = GetSlotEnumerator(user);
            while (slots.NextItem(out var item))
                yield return item;
        }
    }

    public struct InventorySlotEnumerator(List<EntityUid> items)
    {
        private int _next;

        public bool NextItem(out EntityUid item)
        {
            item = _next < items.Count ? items[_next] : default;
            return _next++ < items.Count;
        }
    }
}

namespace Content.Shared.Inventory.Events
{
    public sealed class DidEquipEvent(EntityUid equipee, EntityUid equipment, string slot) : EntityEventArgs
    {
        public readonly EntityUid Equipee = equipee;
        public readonly EntityUid Equipment = equipment;
        public readonly string Slot = slot;
    }

    public sealed class DidUnequipEvent(EntityUid equipee, EntityUid equipment, string slot) : EntityEventArgs
    {
        public readonly EntityUid Equipee = equipee;
        public readonly EntityUid Equipment = equipment;
        public readonly string Slot = slot;
    }
}
