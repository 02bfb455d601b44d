// Stand-in for the base game's item slots: Content.Shared.Containers.ItemSlots. Each slot is a container slot of its id, filled at map init.
using Robust.Shared.Containers;
using Robust.Shared.Prototypes;

namespace Content.Shared.Containers.ItemSlots;

[DataDefinition]
public sealed partial class ItemSlot
{
    [DataField]
    public EntProtoId? StartingItem;

    [ViewVariables]
    public ContainerSlot? ContainerSlot;

    public EntityUid? Item => ContainerSlot?.ContainedEntity;
}

[RegisterComponent]
public sealed partial class ItemSlotsComponent : Component
{
    [DataField]
    public Dictionary<string, ItemSlot> Slots = new();
}

public sealed class ItemSlotsSystem : EntitySystem
{
    [Dependency] private readonly SharedContainerSystem _container = default!;

    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<ItemSlotsComponent, ComponentInit>(OnInit);
        SubscribeLocalEvent<ItemSlotsComponent, MapInitEvent>(OnMapInit);
    }

    private void OnInit(Entity<ItemSlotsComponent> ent, ref ComponentInit args)
    {
        foreach (var (id, slot) in ent.Comp.Slots)
            slot.ContainerSlot = _container.EnsureContainer<ContainerSlot>(ent, id);
    }

    private void OnMapInit(Entity<ItemSlotsComponent> ent, ref MapInitEvent args)
    {
        foreach (var slot in ent.Comp.Slots.Values)
        {
            if (slot.StartingItem is not { } proto || slot.ContainerSlot is not { } container || container.ContainedEntity != null)
                continue;
            var item = Spawn(proto, Transform(ent).Coordinates);
            _container.Insert(item, container);
        }
    }

    public EntityUid? GetItemOrNull(EntityUid uid, string id, ItemSlotsComponent? itemSlots = null)
        => Resolve(uid, ref itemSlots, false) && itemSlots.Slots.TryGetValue(id, out var slot) ? slot.Item : null;
}
