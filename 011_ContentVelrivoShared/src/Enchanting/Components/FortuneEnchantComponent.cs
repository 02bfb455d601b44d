/*
 * Holds networked chance values for an enchant, settable from prototypes and writable only through
 * FortuneEnchantSystem.
 */
using Content.Velrivo.Shared.Enchanting.Systems;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Enchanting.Components;

[RegisterComponent, NetworkedComponent]
[Access(typeof(FortuneEnchantSystem))]
[EntityCategory("Enchants")]
public sealed partial class FortuneEnchantComponent : Component
{
    /// <summary>
    /// Has no initializer, so it stays 0 unless a prototype sets it.
    /// </summary>
    [DataField]
    public float Chance;

    [DataField]
    public float BaseChance = 0.33f;
}
