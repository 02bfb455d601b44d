/*
 * Registered, networked component holding one serializable mining-point amount.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Lavaland.Common.Mining;

[RegisterComponent, NetworkedComponent]
public sealed partial class UnclaimedOreComponent : Component
{
    /// <summary>
    /// Settable from prototype data; defaults to zero when unset.
    /// </summary>
    [DataField]
    public float MiningPoints;
}
