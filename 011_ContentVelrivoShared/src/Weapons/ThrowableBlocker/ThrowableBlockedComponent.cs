/*
 * Networked, data-only component whose two prototype-settable fields pair a block behavior with a
 * damage amount.
 */
using Content.Shared.Damage;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Weapons.ThrowableBlocker;

[RegisterComponent, NetworkedComponent]
public sealed partial class ThrowableBlockedComponent : Component
{
    [DataField]
    public BlockBehavior Behavior;

    /// <summary>
    /// Starts as an empty specifier when unset, so it is never null.
    /// </summary>
    [DataField]
    public DamageSpecifier Damage = new();
}
