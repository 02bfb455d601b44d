// Stand-in for the base game's item toggles: Content.Shared.Item.ItemToggle.
using Content.Shared.Item.ItemToggle.Components;

namespace Content.Shared.Item.ItemToggle.Components
{
    /// <summary>An item that is switched on or off.</summary>
    [RegisterComponent]
    public sealed partial class ItemToggleComponent : Component
    {
        [DataField]
        public bool Activated;
    }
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
    }
}
