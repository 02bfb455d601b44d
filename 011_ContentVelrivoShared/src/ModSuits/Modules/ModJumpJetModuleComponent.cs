/*
 * Stores jump-jet module settings in a networked component; each field can be set from prototype
 * data, or else the defaults below apply.
 */
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.ModSuits.Modules
{
    [RegisterComponent]
    [NetworkedComponent]
    public sealed partial class ModJumpJetModuleComponent : Component
    {
        [DataField]
        public float Speed = 12f;

        /// <summary>
        /// Any sound specifier can replace this file-path default.
        /// </summary>
        [DataField]
        public SoundSpecifier Sound = new SoundPathSpecifier("/Audio/Weapons/Guns/Gunshots/rocket_launcher.ogg");

        [DataField]
        public float Distance = 6f;
    }
}
