// Stand-in for the base game's items and item toggles: Content.Shared.Item*. A toggle is on or off; turning it can be refused.
using Content.Shared.Item.ItemToggle.Components;
using Robust.Shared.Prototypes;

namespace Content.Shared.Item
{
    /// <summary>Something that can be picked up.</summary>
    [RegisterComponent]
    public sealed partial class ItemComponent : Component;

    [Prototype]
    public sealed partial class ItemSizePrototype : IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;
    }

    /// <summary>Raised on a user that tries to pick an item up.</summary>
    public sealed class PickupAttemptEvent(EntityUid user, EntityUid item) : CancellableEntityEventArgs
    {
        public EntityUid User { get; } = user;
        public EntityUid Item { get; } = item;
    }
}

namespace Content.Shared.Item.ItemToggle.Components
{
    [RegisterComponent]
    public sealed partial class ItemToggleComponent : Component
    {
        [DataField]
        public bool Activated;
    }

    [ByRefEvent]
    public record struct ItemToggledEvent(bool Predicted, bool Activated, EntityUid? User);
}

namespace Content.Shared.Item.ItemToggle
{
    public sealed class ItemToggleSystem : EntitySystem
    {
        /// <summary>An item without a toggle counts as on.</summary>
        public bool IsActivated(Entity<ItemToggleComponent?> ent)
        {
            var toggle = ent.Comp;
            return !Resolve(ent, ref toggle, false) || toggle.Activated;
        }

        public bool TryActivate(Entity<ItemToggleComponent?> ent, EntityUid? user = null, bool predicted = true, bool showPopup = true)
            => TrySet(ent, true, user, predicted);

        public bool TryDeactivate(Entity<ItemToggleComponent?> ent, EntityUid? user = null, bool predicted = true, bool showPopup = true)
            => TrySet(ent, false, user, predicted);

        private bool TrySet(Entity<ItemToggleComponent?> ent, bool on, EntityUid? user, bool predicted)
        {
            if (!Resolve(ent, ref ent.Comp, false))
                return false;
            if (ent.Comp.Activated == on)
                return true;
            ent.Comp.Activated = on;
            Dirty(ent.Owner, ent.Comp);
            var ev = new ItemToggledEvent(predicted, on, user);
            RaiseLocalEvent(ent.Owner, ref ev);
            return true;
        }
    }
}
