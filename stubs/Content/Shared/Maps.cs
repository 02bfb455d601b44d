// Stand-in for the base game's tile kinds: Content.Shared.Maps. Each "tile" prototype is a tile definition.
using Robust.Shared.Map;
using Robust.Shared.Prototypes;

namespace Content.Shared.Maps;

[Prototype("tile")]
public sealed partial class ContentTileDefinition : IPrototype, ITileDefinition
{
    [IdDataField]
    public string ID { get; private set; } = default!;

    public ushort TileId { get; set; }

    [DataField]
    public float Friction = 0.3f;
}
