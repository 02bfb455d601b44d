using Content.Shared.Hands;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.ItemToggle
{
    /// <summary>
    /// This component applies to items which have visuals in the hand based on whether they are on or off.
    /// It works in conjunction with ItemToggle, but any set of visuals can be applied to an item if you can figure out how to toggle it.
    /// </summary>
    [RegisterComponent]
    public sealed partial class ItemToggleVisualsComponent : Component
    {
        /// <summary>
        /// For use with <see cref="SharedHandsSystem.TrySetInHandSprite"/>.
        /// </summary>
        [DataField]
        public string HeldPrefixOn = "on";

        /// <summary>
        /// For use with <see cref="SharedHandsSystem.TrySetInHandSprite"/>.
        /// </summary>
        [DataField]
        public string HeldPrefixOff = "off";
    }
}
