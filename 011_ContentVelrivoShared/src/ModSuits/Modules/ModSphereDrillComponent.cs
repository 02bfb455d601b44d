using Content.Shared.Damage;
using Content.Shared.Whitelist;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.ModSuits.Modules
{
    /// <summary>
    /// Hulk's Shoulder Mounted Sphere drill.
    /// </summary>
    [RegisterComponent, NetworkedComponent]
    public sealed partial class ModSphereDrillComponent : Component
    {

        /// <summary>
        /// Whitelist for what can the sphere destroy/dismember/whatever else.
        /// </summary>
        [DataField]
        public EntityWhitelist? Whitelist;

        /// <summary>
        /// How much damage does the hit destroy cause to target entity/tile
        /// </summary>
        [DataField]
        public DamageSpecifier Damage = new();

        /// <summary>
        /// How much does every hit cost in terms of speed
        /// </summary>
        [DataField]
        public float SpeedCost = 1.4f;

        /// <summary>
        /// How much speed do you need to have a hit.
        /// Damage is scaled from .75 to 1x of max
        /// depending on the speed
        /// </summary>
        [DataField]
        public float MinSpeed = 3f;

        /// <summary>
        /// How much does every hit cost in terms of modsuit power
        /// </summary>
        [DataField]
        public float PowerCost = 5f;

        /// <summary>
        /// Sound that plays on every hit.
        /// </summary>
        [DataField]
        public SoundSpecifier Sound = new SoundPathSpecifier(
            "/Audio/_Velrivo/Items/Modsuit/sonic_jackhammer.ogg",
            AudioParams.Default.WithVolume(-4f));
    }


}
