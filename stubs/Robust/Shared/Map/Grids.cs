// Stand-in for the engine's grids and tiles: Robust.Shared.Map (+ .Components). A grid keeps its tiles by index, one unit a tile; tile kinds are numbered as they are registered.
using Robust.Shared.IoC;
using Robust.Shared.GameObjects;
using Robust.Shared.Maths;

namespace Robust.Shared.Map.Components
{
    [RegisterComponent]
    public sealed partial class MapGridComponent : Component
    {
        public readonly Dictionary<Vector2i, Tile> Tiles = new();
    }
}

namespace Robust.Shared.Map
{
    /// <summary>A tile kind by number; 0 is no tile.</summary>
    public readonly record struct Tile(int TypeId)
    {
        public static readonly Tile Empty = new(0);
        public bool IsEmpty => TypeId == 0;
    }

    public readonly record struct TileRef(EntityUid GridUid, Vector2i GridIndices, Tile Tile);

    public interface ITileDefinition
    {
        string ID { get; }
        ushort TileId { get; set; }
    }

    public interface ITileDefinitionManager
    {
        ITileDefinition this[int id] { get; }
        ITileDefinition this[string id] { get; }
        void Register(ITileDefinition definition);
    }

    public sealed class TileDefinitionManager : ITileDefinitionManager
    {
        private readonly List<ITileDefinition> _definitions = new();

        public ITileDefinition this[int id] => _definitions[id - 1];

        public ITileDefinition this[string id] => _definitions.First(d => d.ID == id);

        /// <summary>Numbers the kind from 1, so 0 stays the empty tile.</summary>
        public void Register(ITileDefinition definition)
        {
            _definitions.Add(definition);
            definition.TileId = (ushort) _definitions.Count;
        }
    }
}

namespace Robust.Shared.Map
{
    /// <summary>Finds grids by position.</summary>
    public interface IMapManager
    {
        /// <summary>The grid with a tile under the map position.</summary>
        bool TryFindGridAt(MapCoordinates coordinates, out EntityUid gridUid, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out Components.MapGridComponent? grid);
    }

    public sealed class MapManager : IMapManager
    {
        [Dependency] private readonly IEntityManager _entities = default!;

        public bool TryFindGridAt(MapCoordinates coordinates, out EntityUid gridUid, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out Components.MapGridComponent? grid)
        {
            var maps = _entities.System<SharedMapSystem>();
            var query = _entities.EntityQueryEnumerator<Components.MapGridComponent, TransformComponent>();
            while (query.MoveNext(out var uid, out var candidate, out var xform))
            {
                if (xform.MapID == coordinates.MapId && candidate.Tiles.ContainsKey(maps.TileIndicesFor(uid, candidate, coordinates)))
                {
                    (gridUid, grid) = (uid, candidate);
                    return true;
                }
            }
            (gridUid, grid) = (EntityUid.Invalid, null);
            return false;
        }
    }
}
