// Stand-in for the base game's item slots: Content.Shared.Containers.ItemSlots. Each slot is a one-entity container.
using System.Diagnostics.CodeAnalysis;
using Content.Shared.Interaction;
using Robust.Shared.Containers;

namespace Content.Shared.Containers.ItemSlots;

[RegisterComponent]
public sealed partial class ItemSlotsComponent : Component
{
    /// <summary>The slots by id, read from the prototype.</summary>
    [DataField]
    public Dictionary<string, ItemSlot> Slots = new();
}

[DataDefinition]
public sealed partial class ItemSlot
{
    [ViewVariables]
    public string ID = string.Empty;

    [ViewVariables]
    public ContainerSlot? ContainerSlot;

    public EntityUid? Item => ContainerSlot?.ContainedEntity;
    public bool HasItem => Item != null;
}

/// <summary>Raised on the slot's owner before an item goes in; cancelling it refuses the item.</summary>
[ByRefEvent]
public record struct ItemSlotInsertAttemptEvent(EntityUid SlotEntity, EntityUid Item, EntityUid? User, ItemSlot Slot)
{
    public bool Cancelled = false;
}

/// <summary>Raised on the slot's owner before an item comes out; cancelling it keeps the item in.</summary>
[ByRefEvent]
public record struct ItemSlotEjectAttemptEvent(EntityUid SlotEntity, EntityUid Item, EntityUid? User, ItemSlot Slot)
{
    public bool Cancelled = false;
}

public sealed class ItemSlotsSystem : EntitySystem
{
    [Dependency] private readonly SharedContainerSystem _containers = default!;

    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<ItemSlotsComponent, ComponentInit>(OnInit);
        SubscribeLocalEvent<ItemSlotsComponent, InteractUsingEvent>(OnInteractUsing);
    }

    private void OnInit(Entity<ItemSlotsComponent> ent, ref ComponentInit args)
    {
        foreach (var (id, slot) in ent.Comp.Slots)
        {
            slot.ID = id;
            slot.ContainerSlot = _containers.EnsureContainer<ContainerSlot>(ent, id);
        }
    }

    /// <summary>An item used on the entity goes into the first slot that takes it.</summary>
    private void OnInteractUsing(Entity<ItemSlotsComponent> ent, ref InteractUsingEvent args)
    {
        if (args.Handled)
            return;
        foreach (var slot in ent.Comp.Slots.Values)
        {
            if (CanInsert(ent, args.Used, args.User, slot) && Insert(ent, slot, args.Used))
            {
                args.Handled = true;
                return;
            }
        }
    }

    public bool TryGetSlot(EntityUid uid, string slotId, [NotNullWhen(true)] out ItemSlot? slot, ItemSlotsComponent? component = null)
    {
        slot = null;
        return Resolve(uid, ref component, false) && component.Slots.TryGetValue(slotId, out slot);
    }

    public EntityUid? GetItemOrNull(EntityUid uid, string id, ItemSlotsComponent? component = null)
        => TryGetSlot(uid, id, out var slot, component) ? slot.Item : null;

    public bool CanInsert(EntityUid uid, EntityUid usedUid, EntityUid? user, ItemSlot slot)
    {
        if (slot.HasItem || slot.ContainerSlot == null)
            return false;
        var ev = new ItemSlotInsertAttemptEvent(uid, usedUid, user, slot);
        RaiseLocalEvent(uid, ref ev);
        return !ev.Cancelled;
    }

    public bool TryInsert(EntityUid uid, string id, EntityUid item, EntityUid? user, ItemSlotsComponent? component = null)
        => TryGetSlot(uid, id, out var slot, component) && CanInsert(uid, item, user, slot) && Insert(uid, slot, item);

    /// <summary>Takes the item out onto the owner's position; <paramref name="force"/> skips the eject attempt.</summary>
    public bool TryEject(EntityUid uid, string id, EntityUid? user, [NotNullWhen(true)] out EntityUid? item,
        ItemSlotsComponent? component = null, bool excludeUserAudio = false, bool force = false)
    {
        item = null;
        if (!TryGetSlot(uid, id, out var slot, component) || slot.Item is not { } held)
            return false;
        if (!force)
        {
            var ev = new ItemSlotEjectAttemptEvent(uid, held, user, slot);
            RaiseLocalEvent(uid, ref ev);
            if (ev.Cancelled)
                return false;
        }

        if (!_containers.Remove(held, slot.ContainerSlot!))
            return false;
        item = held;
        return true;
    }

    private bool Insert(EntityUid uid, ItemSlot slot, EntityUid item) => _containers.Insert(item, slot.ContainerSlot!);
}
