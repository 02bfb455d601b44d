// Stand-in for the base game's tile kinds and turfs: Content.Shared.Maps. Each "tile" prototype is a tile definition; a grid's tiles are one unit wide from its origin, and a tile is blocked by a body on it.
using System.Diagnostics.CodeAnalysis;
using Content.Shared.Physics;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Physics.Components;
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

    /// <summary>Bare plating under the floor.</summary>
    [DataField]
    public bool IsSubFloor;
}

public sealed class TurfSystem : EntitySystem
{
    [Dependency] private readonly ITileDefinitionManager _tileDefs = default!;
    [Dependency] private readonly SharedTransformSystem _transform = default!;

    /// <summary>The grid tile under the coordinates; false off a grid or where the grid has no tile.</summary>
    public bool TryGetTileRef(EntityCoordinates coordinates, [NotNullWhen(true)] out TileRef? tile)
    {
        tile = null;
        var gridUid = HasComp<MapGridComponent>(coordinates.EntityId) ? coordinates.EntityId : CompOrNull<TransformComponent>(coordinates.EntityId)?.GridUid;
        if (!TryComp<MapGridComponent>(gridUid, out var grid))
            return false;
        var indices = IndicesOn(gridUid.Value, coordinates);
        if (!grid.Tiles.TryGetValue(indices, out var found) || found.IsEmpty)
            return false;
        tile = new TileRef(gridUid.Value, indices, found);
        return true;
    }

    public bool IsSpace(TileRef tile) => tile.Tile.IsEmpty;

    public ContentTileDefinition GetContentTileDefinition(TileRef tile) => (ContentTileDefinition) _tileDefs[tile.Tile.TypeId];

    public bool IsTileBlocked(TileRef tile, CollisionGroup mask) => IsTileBlocked(tile.GridUid, tile.GridIndices, mask);

    public bool IsTileBlocked(TileRef tile, CollisionGroup mask, float minIntersectionArea) => IsTileBlocked(tile, mask);

    /// <summary>The grid tile under the coordinates, set or not; null off any grid.</summary>
    public TileRef? GetTileRef(EntityCoordinates coordinates)
    {
        var gridUid = HasComp<MapGridComponent>(coordinates.EntityId) ? coordinates.EntityId : CompOrNull<TransformComponent>(coordinates.EntityId)?.GridUid;
        if (!TryComp<MapGridComponent>(gridUid, out var grid))
            return null;
        var indices = IndicesOn(gridUid.Value, coordinates);
        return new TileRef(gridUid.Value, indices, grid.Tiles.GetValueOrDefault(indices, Tile.Empty));
    }

    /// <summary>Whether a colliding body on one of the mask's layers stands on the grid's tile.</summary>
    public bool IsTileBlocked(EntityUid gridUid, Vector2i indices, CollisionGroup mask, MapGridComponent? grid = null)
    {
        var origin = _transform.GetWorldPosition(gridUid);
        var query = EntityQueryEnumerator<PhysicsComponent, TransformComponent>();
        while (query.MoveNext(out var uid, out var body, out var xform))
        {
            if (!body.CanCollide || (body.CollisionLayer & (int) mask) == 0 || xform.GridUid != gridUid)
                continue;
            var local = _transform.GetWorldPosition(uid) - origin;
            if ((int) MathF.Floor(local.X) == indices.X && (int) MathF.Floor(local.Y) == indices.Y)
                return true;
        }

        return false;
    }

    /// <summary>The entities standing on the grid tile under the coordinates.</summary>
    public IEnumerable<EntityUid> GetEntitiesInTile(EntityCoordinates coordinates)
    {
        if (!TryGetTileRef(coordinates, out var tile))
            return [];
        var found = new List<EntityUid>();
        var query = EntityQueryEnumerator<TransformComponent>();
        while (query.MoveNext(out var uid, out var xform))
        {
            if (xform.GridUid == tile.Value.GridUid && uid != tile.Value.GridUid && IndicesOn(tile.Value.GridUid, xform.Coordinates) == tile.Value.GridIndices)
                found.Add(uid);
        }

        return found;
    }

    private Vector2i IndicesOn(EntityUid gridUid, EntityCoordinates coordinates)
    {
        var local = _transform.ToMapCoordinates(coordinates).Position - _transform.GetWorldPosition(gridUid);
        return new Vector2i((int) MathF.Floor(local.X), (int) MathF.Floor(local.Y));
    }
}

public sealed class TileSystem : EntitySystem
{
    [Dependency] private readonly SharedMapSystem _map = default!;

    /// <summary>Lays a tile of the given kind in place of the one there.</summary>
    public bool ReplaceTile(TileRef tileref, ContentTileDefinition replacementTile)
    {
        if (!TryComp<MapGridComponent>(tileref.GridUid, out var grid))
            return false;
        _map.SetTiles(tileref.GridUid, grid, [(tileref.GridIndices, new Tile(replacementTile.TileId))]);
        return true;
    }
}
