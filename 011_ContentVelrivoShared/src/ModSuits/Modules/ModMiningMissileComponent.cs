/*
 * Networked component that stores one multiplier, which prototypes can set, for the entity it is
 * on.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent]
public sealed partial class ModMiningMissileComponent : Component
{
    /// <summary>
    /// Set from prototype data; it stays 4 when the prototype gives no value.
    /// </summary>
    [DataField]
    public float FaunaMultiplier = 4f;
}
