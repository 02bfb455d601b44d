// Stand-in for the base game's tile kinds and turfs: Content.Shared.Maps. Each "tile" prototype is a tile definition; a tile is blocked by a body on it.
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
}

public sealed class TurfSystem : EntitySystem
{
    [Dependency] private readonly SharedTransformSystem _transform = default!;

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

    public bool IsTileBlocked(TileRef turf, CollisionGroup mask, float minIntersectionArea = 0.1f)
        => IsTileBlocked(turf.GridUid, turf.GridIndices, mask);

    /// <summary>No floor there.</summary>
    public bool IsSpace(TileRef tile) => tile.Tile.IsEmpty;

    /// <summary>The grid tile under the coordinates; null off any grid.</summary>
    public TileRef? GetTileRef(EntityCoordinates coordinates)
    {
        var gridUid = coordinates.EntityId;
        if (!TryComp<MapGridComponent>(gridUid, out var grid))
        {
            if (_transform.GetGrid(coordinates) is not { } found || !TryComp(found, out grid))
                return null;
            gridUid = found;
        }
        return EntityManager.System<SharedMapSystem>().GetTileRef(gridUid, grid, coordinates);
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

