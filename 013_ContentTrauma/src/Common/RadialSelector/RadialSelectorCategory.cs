using Robust.Shared.Serialization;
using Robust.Shared.Utility;

namespace Content.Trauma.Common.RadialSelector;

/// <summary>
/// A group of radial selector entries shown under one name and icon.
/// </summary>
[Serializable, NetSerializable, DataDefinition]
public sealed partial class RadialSelectorCategory
{
    [DataField(required: true)]
    public string Name { get; set; } = string.Empty;

    [DataField]
    public SpriteSpecifier? Icon { get; set; }
}
