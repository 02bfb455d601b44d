/*
 * Marks an entity with a registered component that carries one optional string read from prototype
 * data.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Weapons.CounterattackWeapon;

[RegisterComponent]
public sealed partial class CounterattackWeaponComponent : Component
{
    /// <summary>
    /// Stays null when the prototype leaves this field out.
    /// </summary>
    [DataField]
    public string? SetItemSwitch;
}
