/*
 * Registered, networked component carrying slot names, empty unless set in data, and a damage
 * modifier set.
 */
using Robust.Shared.Serialization;
using Content.Velrivo.Common.ModSuits;
using Content.Shared.Damage;
using Robust.Shared.GameStates;
using System.Collections.Generic;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent]
[NetworkedComponent]
public sealed partial class ModArmorModuleComponent : Component
{
    [DataField]
    public List<string> Slots = new();

    /// <summary>
    /// Marked required, so data must always supply it.
    /// </summary>
    [DataField(required: true)]
    public DamageModifierSet Modifiers = new DamageModifierSet();
}
