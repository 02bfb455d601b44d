using Content.Shared.Item;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// The item size this module compresses the suit to.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ModPlateCompressionModuleComponent : Component
{
    /// <summary>
    /// Size category the suit shrinks to; must name an ItemSizePrototype.
    /// </summary>
    [DataField]
    public ProtoId<ItemSizePrototype> Size = "Normal";
}
