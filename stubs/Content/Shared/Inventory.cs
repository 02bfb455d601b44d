// Stand-in for the base game's inventory: Content.Shared.Inventory. Each slot is a container slot of the wearer; equipping raises the base game's events and wearer events are relayed to what is worn.
using System.Diagnostics.CodeAnalysis;
using Content.Shared.Damage.Systems;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Inventory.Events;
using Content.Shared.Movement.Systems;
using Content.Shared.Whitelist;
using Robust.Shared.Containers;

namespace Content.Shared.Inventory
{
    [Flags]
    public enum SlotFlags
    {
        NONE = 0,
        HEAD = 1 << 0,
        EYES = 1 << 1,
        EARS = 1 << 2,
        MASK = 1 << 3,
        OUTERCLOTHING = 1 << 4,
        INNERCLOTHING = 1 << 5,
        NECK = 1 << 6,
        BACK = 1 << 7,
        BELT = 1 << 8,
        GLOVES = 1 << 9,
        IDCARD = 1 << 10,
        POCKET = 1 << 11,
        LEGS = 1 << 12,
        FEET = 1 << 13,
        SUITSTORAGE = 1 << 14,
    }

    [DataDefinition]
    public sealed partial class SlotDefinition
    {
        [DataField(required: true)]
        public string Name = string.Empty;

        [DataField]
        public SlotFlags SlotFlags = SlotFlags.NONE;

        /// <summary>Only items that pass the whitelist and fail the blacklist fit.</summary>
        [DataField]
        public bool StrictWhitelist;

        [DataField]
        public EntityWhitelist? Whitelist;

        [DataField]
        public EntityWhitelist? Blacklist;
    }

    [RegisterComponent]
    public sealed partial class InventoryComponent : Component
    {
        /// <summary>The slots; each is a container slot of the same name.</summary>
        [DataField]
        public List<SlotDefinition> Slots = new();
    }

    /// <summary>An event raised on the wearer, passed on to each worn item.</summary>
    public sealed class InventoryRelayedEvent<TEvent>(TEvent args) : EntityEventArgs
    {
        public TEvent Args = args;
    }

    public class InventorySystem : EntitySystem
    {
        [Dependency] private readonly SharedContainerSystem _container = default!;
        [Dependency] private readonly SharedHandsSystem _hands = default!;
        [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;

        public override void Initialize()
        {
            base.Initialize();
            // Only these two events are relayed here, and each goes to every worn item whatever
            // its slot, unlike the base game, which relays many more events and only to the slots
            // each event targets.
            SubscribeLocalEvent<InventoryComponent, DamageModifyEvent>(RelayEvent);
            SubscribeLocalEvent<InventoryComponent, RefreshMovementSpeedModifiersEvent>(RelayEvent);
        }

        private void RelayEvent<T>(Entity<InventoryComponent> ent, ref T args) where T : notnull
        {
            var relayed = new InventoryRelayedEvent<T>(args);
            var slots = GetSlotEnumerator((ent, ent.Comp));
            while (slots.NextItem(out var item))
                RaiseLocalEvent(item, relayed);
            args = relayed.Args;
        }

        public bool TryGetSlot(EntityUid uid, string slot, [NotNullWhen(true)] out SlotDefinition? definition, InventoryComponent? inventory = null)
        {
            definition = Resolve(uid, ref inventory, false) ? inventory.Slots.Find(s => s.Name == slot) : null;
            return definition != null;
        }

        public bool TryEquip(EntityUid uid, EntityUid item, string slot, bool silent = false, bool force = false, bool predicted = false, InventoryComponent? inventory = null)
            => TryEquip(uid, uid, item, slot, silent, force, predicted, inventory);

        /// <summary>Puts the item in the target's empty slot; unless forced, the item's clothing slots must include the slot's and the slot's whitelist must allow it.</summary>
        public bool TryEquip(EntityUid actor, EntityUid target, EntityUid item, string slot, bool silent = false, bool force = false, bool predicted = false, InventoryComponent? inventory = null)
        {
            // silent and predicted are ignored here, so no equip sound plays, and no equip attempt
            // events are raised before the checks, unlike the base game, where listeners on the
            // wearer or the item can cancel an equip.
            if (!TryGetSlot(target, slot, out var definition, inventory) || TryGetSlotEntity(target, slot, out _))
                return false;
            if (!force && (((CompOrNull<Content.Shared.Clothing.Components.ClothingComponent>(item)?.Slots ?? SlotFlags.NONE) & definition.SlotFlags) == SlotFlags.NONE
                || _whitelist.IsWhitelistFail(definition.Whitelist, item) || _whitelist.IsWhitelistPass(definition.Blacklist, item)))
                return false;
            if (_container.TryGetContainingContainer(item, out var from) && !_container.Remove(item, from))
                return false;
            _hands.RemoveHeld(item);
            if (!_container.Insert(item, _container.EnsureContainer<ContainerSlot>(target, slot)))
                return false;
            RaiseLocalEvent(target, new DidEquipEvent(target, item, slot));
            RaiseLocalEvent(item, new GotEquippedEvent(target, item, slot), true);
            return true;
        }

        public bool TryUnequip(EntityUid uid, string slot, bool silent = false, bool force = false, bool predicted = false)
            => TryUnequip(uid, uid, slot, out _, silent, force, predicted);

        public bool TryUnequip(EntityUid actor, EntityUid target, string slot, bool silent = false, bool force = false, bool predicted = false)
            => TryUnequip(actor, target, slot, out _, silent, force, predicted);

        /// <summary>Takes the item out of the slot, to where the wearer stands; unless forced, the item may refuse.</summary>
        public bool TryUnequip(EntityUid actor, EntityUid target, string slot, [NotNullWhen(true)] out EntityUid? removedItem, bool silent = false, bool force = false, bool predicted = false)
        {
            removedItem = null;
            // Only the item is asked here, and silent and predicted are ignored; the base game
            // also raises an unequip attempt event on the wearer that can cancel the removal.
            if (!TryGetSlotEntity(target, slot, out var item))
                return false;
            if (!force)
            {
                var attempt = new BeingUnequippedAttemptEvent(actor, target, item.Value, slot);
                RaiseLocalEvent(item.Value, attempt);
                if (attempt.Cancelled)
                    return false;
            }

            if (!_container.TryRemoveFromContainer(item.Value, true))
                return false;
            removedItem = item;
            RaiseLocalEvent(target, new DidUnequipEvent(target, item.Value, slot));
            RaiseLocalEvent(item.Value, new GotUnequippedEvent(target, item.Value, slot), true);
            return true;
        }

        public bool TryGetSlotEntity(EntityUid uid, string slot, [NotNullWhen(true)] out EntityUid? entity, InventoryComponent? inventory = null)
        {
            entity = null;
            if (!TryGetSlot(uid, slot, out _, inventory) || !_container.TryGetContainer(uid, slot, out var container))
                return false;
            entity = container.ContainedEntities.Count > 0 ? container.ContainedEntities[0] : null;
            return entity != null;
        }

        public bool HasSlot(EntityUid uid, string slot, InventoryComponent? component = null) => TryGetSlot(uid, slot, out _, component);

        /// <summary>
        /// clothing and reparent are ignored here, unlike the base game, where reparent decides
        /// whether the removed item is moved out to the wearer's position.
        /// </summary>
        public bool TryUnequip(EntityUid uid, string slot, bool silent, bool force, bool predicted, InventoryComponent? inventory, Content.Shared.Clothing.Components.ClothingComponent? clothing, bool reparent)
            => TryUnequip(uid, uid, slot, out _, silent, force, predicted);

        /// <summary>The containers of the entity's slots.</summary>
        public bool TryGetContainerSlotEnumerator(Entity<InventoryComponent?> entity, out ContainerSlotEnumerator containerSlotEnumerator, SlotFlags flags = (SlotFlags) ~0)
        {
            var slots = new List<Robust.Shared.Containers.ContainerSlot>();
            if (Resolve(entity, ref entity.Comp, false))
            {
                foreach (var slot in entity.Comp.Slots)
                {
                    if ((slot.SlotFlags & flags) != 0 && _container.TryGetContainer(entity, slot.Name, out var container) && container is Robust.Shared.Containers.ContainerSlot containerSlot)
                        slots.Add(containerSlot);
                }
            }
            containerSlotEnumerator = new ContainerSlotEnumerator(slots);
            return entity.Comp != null;
        }

        public InventorySlotEnumerator GetSlotEnumerator(Entity<InventoryComponent?> ent)
        {
            var items = new List<EntityUid>();
            if (Resolve(ent, ref ent.Comp, false))
            {
                foreach (var slot in ent.Comp.Slots)
                {
                    if (TryGetSlotEntity(ent, slot.Name, out var item, ent.Comp))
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

    public struct ContainerSlotEnumerator(List<Robust.Shared.Containers.ContainerSlot> slots)
    {
        private int _next;

        public bool MoveNext([NotNullWhen(true)] out Robust.Shared.Containers.ContainerSlot? container)
        {
            container = _next < slots.Count ? slots[_next] : null;
            return _next++ < slots.Count;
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
    /// <summary>Raised on the wearer when an item is put into one of its slots.</summary>
    public sealed class DidEquipEvent(EntityUid equipee, EntityUid equipment, string slot) : EntityEventArgs
    {
        public readonly EntityUid Equipee = equipee;
        public readonly EntityUid Equipment = equipment;
        public readonly string Slot = slot;
    }

    /// <summary>Raised on the wearer when an item is taken out of one of its slots.</summary>
    public sealed class DidUnequipEvent(EntityUid equipee, EntityUid equipment, string slot) : EntityEventArgs
    {
        public readonly EntityUid Equipee = equipee;
        public readonly EntityUid Equipment = equipment;
        public readonly string Slot = slot;
    }

    /// <summary>Raised on an item when it is put into one of a wearer's slots.</summary>
    public sealed class GotEquippedEvent(EntityUid equipee, EntityUid equipment, string slot) : EntityEventArgs
    {
        public readonly EntityUid Equipee = equipee;
        public readonly EntityUid Equipment = equipment;
        public readonly string Slot = slot;
    }

    /// <summary>Raised on an item when it is taken out of a wearer's slot.</summary>
    public sealed class GotUnequippedEvent(EntityUid equipee, EntityUid equipment, string slot) : EntityEventArgs
    {
        public readonly EntityUid Equipee = equipee;
        public readonly EntityUid Equipment = equipment;
        public readonly string Slot = slot;
    }

    /// <summary>Raised on a worn item before it is taken off; cancelled with a reason to keep it on.</summary>
    public sealed class BeingUnequippedAttemptEvent(EntityUid unequipee, EntityUid unequipTarget, EntityUid equipment, string slot) : CancellableEntityEventArgs
    {
        public readonly EntityUid Unequipee = unequipee;
        public readonly EntityUid UnequipTarget = unequipTarget;
        public readonly EntityUid Equipment = equipment;
        public readonly string Slot = slot;
        public string? Reason;
    }
}

namespace Content.Shared.Inventory.VirtualItem
{
    /// <summary>A placeholder in a hand that holds something else, such as what is pulled.</summary>
    [RegisterComponent]
    public sealed partial class VirtualItemComponent : Component
    {
        public EntityUid BlockingEntity;
    }
}
