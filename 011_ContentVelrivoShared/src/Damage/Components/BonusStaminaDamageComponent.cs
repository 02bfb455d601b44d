/*
 * Networked component holding a stamina damage multiplier that can be set from data.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Damage.Components;

[RegisterComponent]
[NetworkedComponent]
public sealed partial class BonusStaminaDamageComponent : Component
{
    /// <summary>
    /// Defaults to 1 when data leaves it unset.
    /// </summary>
    [DataField]
    public float Multiplier = 1f;
}
