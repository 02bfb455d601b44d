/*
 * Networked entity component holding a prototype-configurable bonus flag and a list of entity ids.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;
using System.Collections.Generic;

namespace Content.Velrivo.Common.Weapons.NoWieldNeeded;

[RegisterComponent, NetworkedComponent]
public sealed partial class NoWieldNeededComponent : Component
{
    [DataField]
    public bool GetBonus = true;
    /// <summary>
    /// Unlike GetBonus, this is not a data field, so prototypes cannot set it; it starts empty.
    /// </summary>
    public List<EntityUid> GunsWithBonus = new();
}
