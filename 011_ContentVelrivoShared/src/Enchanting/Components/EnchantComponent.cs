using Content.Velrivo.Shared.Enchanting.Systems;
using Content.Shared.Whitelist;
using Robust.Shared.GameObjects;
using Robust.Shared.Analyzers;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.ViewVariables;
using System.Collections.Generic;

namespace Content.Velrivo.Shared.Enchanting.Components;

/// <summary>
/// Place this on a <see cref="EntityPrototype"/> that represents an enchant that can be applied to items.
/// </summary>
[RegisterComponent, NetworkedComponent]
[Access(typeof(EnchantingSystem))]
[AutoGenerateComponentState(false)]
[EntityCategory("Enchants")]
public sealed partial class EnchantComponent : Component
{
    /// <summary>
    /// Composes a list of items you can enchant with <see cref="EnchantComponent"/>.
    /// </summary>
    [DataField]
    public EntityWhitelist Whitelist;

    /// <summary>
    /// Whether the level should be displayed. This is true only when MaxLevel is above 1, so a
    /// single-level enchant such as the default (MaxLevel 1) shows no level. It is computed on each
    /// read rather than stored, so it follows MaxLevel, which comes from the prototype data and is
    /// not an auto-networked field.
    /// </summary>
    public bool ShowLevel => MaxLevel > 1;

    /// <summary>
    /// Composes a list of items you cannot enchant with <see cref="EnchantComponent"/>.
    /// </summary>
    [DataField]
    public EntityWhitelist Blacklist;

    /// <summary>
    /// A list of enchantments (EntityPrototype IDs) that cannot be applied alongside this enchantment.
    /// </summary>
    [DataField]
    public List<EntProtoId<EnchantComponent>> Incompatible = new();

    /// <summary>
    /// The enchantment's current level.
    /// </summary>
    [DataField, AutoNetworkedField]
    public int Level = 1;

    /// <summary>
    /// The enchantment's maximum level.
    /// </summary>
    [DataField]
    public int MaxLevel = 1;

    /// <summary>
    /// Whether the enchantment has reached its maximum level.
    /// </summary>
    [ViewVariables]
    public bool IsMaxed => Level == MaxLevel;

    /// <summary>
    /// The entity this enchantment is currently applied to.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? Enchanted;
}
