// Stand-in for the base game's clothing: Content.Shared.Clothing*. Worn clothing learns its slot and tells itself who wears it.
using Content.Shared.Clothing.Components;
using Content.Shared.Inventory;
using Content.Shared.Inventory.Events;

namespace Content.Shared.Clothing.Components
{
    [RegisterComponent]
    public sealed partial class ClothingComponent : Component
    {
        [DataField]
        public SlotFlags Slots = SlotFlags.NONE;

        /// <summary>Whether it may be put on straight from the hand onto someone.</summary>
        [DataField]
        public bool QuickEquip = true;

        [ViewVariables]
        public string? InSlot;

        [ViewVariables]
        public SlotFlags InSlotFlag = SlotFlags.NONE;
    }

    /// <summary>Clothing that can take another entity's look.</summary>
    [RegisterComponent]
    public sealed partial class ChameleonClothingComponent : Component
    {
        [DataField]
        public string? Default;

        [ViewVariables]
        public string? SelectedId;
    }
}

namespace Content.Shared.Clothing
{
    /// <summary>Raised on clothing when it is put on.</summary>
    [ByRefEvent]
    public readonly record struct ClothingGotEquippedEvent(EntityUid Wearer, ClothingComponent Clothing);

    /// <summary>Raised on clothing when it is taken off.</summary>
    [ByRefEvent]
    public readonly record struct ClothingGotUnequippedEvent(EntityUid Wearer, ClothingComponent Clothing);
}

namespace Content.Shared.Clothing.EntitySystems
{
    public class ClothingSystem : EntitySystem
    {
        [Dependency] private readonly InventorySystem _inventory = default!;

        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<ClothingComponent, GotEquippedEvent>(OnEquipped);
            SubscribeLocalEvent<ClothingComponent, GotUnequippedEvent>(OnUnequipped);
        }

        private void OnEquipped(Entity<ClothingComponent> ent, ref GotEquippedEvent args)
        {
            ent.Comp.InSlot = args.Slot;
            ent.Comp.InSlotFlag = _inventory.TryGetSlot(args.Equipee, args.Slot, out var slot) ? slot.SlotFlags : SlotFlags.NONE;
            var ev = new ClothingGotEquippedEvent(args.Equipee, ent.Comp);
            RaiseLocalEvent(ent, ref ev);
        }

        private void OnUnequipped(Entity<ClothingComponent> ent, ref GotUnequippedEvent args)
        {
            var ev = new ClothingGotUnequippedEvent(args.Equipee, ent.Comp);
            RaiseLocalEvent(ent, ref ev);
            ent.Comp.InSlot = null;
            ent.Comp.InSlotFlag = SlotFlags.NONE;
        }
    }

    /// <summary>Which worn items hide the wearer's layers; nothing is drawn here, only the state is kept.</summary>
    public sealed class HideLayerClothingSystem : EntitySystem
    {
        public readonly HashSet<EntityUid> Hiding = new();

        public void SetWearerLayersHidden(EntityUid clothing, bool hidden)
        {
            if (hidden)
                Hiding.Add(clothing);
            else
                Hiding.Remove(clothing);
        }
    }

    /// <summary>Clothing moved between a wearer's slots by the inventory itself, not taken off.</summary>
    public sealed class ToggleableClothingSystem : EntitySystem
    {
        private readonly HashSet<EntityUid> _transferring = new();

        public bool IsInventoryTransferring(EntityUid wearer) => _transferring.Contains(wearer);
    }

    public class SharedChameleonClothingSystem : EntitySystem
    {
        [Dependency] private readonly MetaDataSystem _metaData = default!;
        [Dependency] private readonly Robust.Shared.Prototypes.IPrototypeManager _proto = default!;

        /// <summary>Gives the clothing the name and description of the chosen prototype.</summary>
        public void SetSelectedPrototype(EntityUid uid, string? protoId, bool forceUpdate = false, ChameleonClothingComponent? component = null)
        {
            if (!Resolve(uid, ref component, false) || protoId == null ||
                !_proto.TryIndex<Robust.Shared.Prototypes.EntityPrototype>(protoId, out var proto) ||
                component.SelectedId == protoId && !forceUpdate)
                return;
            component.SelectedId = protoId;
            _metaData.SetEntityName(uid, proto.Name);
            _metaData.SetEntityDescription(uid, proto.Description);
            Dirty(uid, component);
        }
    }
}
