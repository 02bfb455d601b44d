using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Utility;
using System;

namespace Content.Trauma.Common.RadialSelector;

/// <param name="Prototype">Prototype id of the entry.</param>
/// <param name="Icon">Icon specifier to show. If not set the Prototype Icon property will be used instead</param>
/// <param name="Category">category the entry is in, or <c>null</c> for uncategorized.</param>
[Serializable, NetSerializable, DataDefinition]
public sealed partial class RadialSelectorEntry
{
    /// <summary>
    /// DataField lets entries be read from prototype data, and NetSerializable lets them travel
    /// inside RadialSelectorState to the client.
    /// </summary>
    [DataField]
    public string Prototype { get; set; }

    [DataField]
    public SpriteSpecifier? Icon { get; set; } = null;

    [DataField]
    public RadialSelectorCategory? Category { get; set; }
}
