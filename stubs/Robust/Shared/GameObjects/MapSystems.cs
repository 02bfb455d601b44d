// Stand-in for the engine's map and transform systems: Robust.Shared.GameObjects. Positions and grids, without physics: tiles of one unit and what is anchored on them.
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using Robust.Shared.IoC;
using Robust.Shared.Map;
using Robust.Shared.Maths;
using Robust.Shared.Map.Components;

namespace Robust.Shared.GameObjects;

public class SharedMapSystem : EntitySystem
{
    private readonly Dictionary<MapId, EntityUid> _maps = new();
    private int _nextMapId = 1;

    public EntityUid CreateMap(out MapId mapId, bool runMapInit = true)
    {
        mapId = new MapId(_nextMapId++);
        var uid = EntityManager.CreateEntityUninitialized(null, MapCoordinates.Nullspace);
        var map = AddComp<MapComponent>(uid);
        map.MapId = mapId;
        _maps[mapId] = uid;
        var xform = Transform(uid);
        xform.MapID = mapId;
        xform.MapUid = uid;
        MetaData(uid).EntityName = $"map {mapId}";
        EntityManager.InitializeAndStartEntity(uid, false);
        if (runMapInit)
            InitializeMap(mapId);
        return uid;
    }

    public EntityUid CreateMap(bool runMapInit = true) => CreateMap(out _, runMapInit);


    public bool TryGetMap(MapId mapId, [NotNullWhen(true)] out EntityUid? uid)
    {
        uid = _maps.TryGetValue(mapId, out var u) && Exists(u) ? u : null;
        return uid != null;
    }

    public EntityUid GetMap(MapId mapId) => TryGetMap(mapId, out var uid) ? uid.Value : throw new ArgumentException($"No map {mapId}");

    /// <summary>Nullspace counts as initialised: what spawns there is map-initialised at once.</summary>
    /// <summary>Pauses or unpauses the map.</summary>
    public void SetPaused(EntityUid mapUid, bool paused)
    {
        if (TryComp(mapUid, out MapComponent? map))
            map.MapPaused = paused;
    }

    /// <summary>The entities anchored on the grid's tiles inside the box, in grid space.</summary>
    public IEnumerable<EntityUid> GetLocalAnchoredEntities(EntityUid uid, MapGridComponent grid, Box2 localAABB)
    {
        foreach (var child in Transform(uid).Children.ToList())
        {
            var xform = Transform(child);
            var p = xform.LocalPosition;
            if (xform.Anchored && p.X >= localAABB.BottomLeft.X && p.Y >= localAABB.BottomLeft.Y && p.X <= localAABB.TopRight.X && p.Y <= localAABB.TopRight.Y)
                yield return child;
        }
    }

    public bool IsInitialized(MapId mapId)
        => mapId == MapId.Nullspace || TryGetMap(mapId, out var uid) && Comp<MapComponent>(uid.Value).MapInitialized;

    public void InitializeMap(MapId mapId)
    {
        var uid = GetMap(mapId);
        var map = Comp<MapComponent>(uid);
        if (map.MapInitialized)
            return;
        map.MapInitialized = true;
        foreach (var ent in EntityManager.GetEntities().Where(e => Transform(e).MapID == mapId).ToList())
            EntityManager.RunMapInit(ent);
    }

    public void SetTiles(EntityUid uid, MapGridComponent grid, List<(Vector2i GridIndices, Tile Tile)> tiles)
    {
        foreach (var (indices, tile) in tiles)
        {
            if (tile.IsEmpty)
                grid.Tiles.Remove(indices);
            else
                grid.Tiles[indices] = tile;
        }
    }

    /// <summary>The tile under a map position; a grid's tiles are one unit wide from its origin.</summary>
    public Vector2i TileIndicesFor(EntityUid uid, MapGridComponent grid, MapCoordinates coordinates)
    {
        var local = coordinates.Position - EntityManager.System<SharedTransformSystem>().GetWorldPosition(uid);
        return new Vector2i((int) MathF.Floor(local.X), (int) MathF.Floor(local.Y));
    }

    public Vector2i TileIndicesFor(EntityUid uid, MapGridComponent grid, EntityCoordinates coordinates)
        => TileIndicesFor(uid, grid, EntityManager.System<SharedTransformSystem>().ToMapCoordinates(coordinates));

    /// <summary>
    /// Grid rotation is ignored here as well: the tile centre is simply added to the grid's world
    /// position.
    /// </summary>
    public Vector2 GridTileToWorldPos(EntityUid uid, MapGridComponent grid, Vector2i tile)
        => EntityManager.System<SharedTransformSystem>().GetWorldPosition(uid) + new Vector2(tile.X + 0.5f, tile.Y + 0.5f);

    public EntityCoordinates GridTileToLocal(EntityUid uid, MapGridComponent grid, Vector2i tile)
        => new(uid, new Vector2(tile.X + 0.5f, tile.Y + 0.5f));

    /// <summary>A tile that is set; an unset one gives the empty tile and false.</summary>
    public bool TryGetTileRef(EntityUid uid, MapGridComponent grid, Vector2i indices, out TileRef tile)
    {
        var found = grid.Tiles.TryGetValue(indices, out var t);
        tile = new TileRef(uid, indices, found ? t : Tile.Empty);
        return found;
    }

    /// <summary>The grid's tile under the coordinates; one unit a tile.</summary>
    public TileRef GetTileRef(EntityUid gridUid, Robust.Shared.Map.Components.MapGridComponent grid, EntityCoordinates coordinates)
    {
        var local = coordinates.EntityId == gridUid
            ? coordinates.Position
            : System<SharedTransformSystem>().ToMapCoordinates(coordinates).Position - System<SharedTransformSystem>().GetWorldPosition(gridUid);
        var indices = new Vector2i((int) MathF.Floor(local.X), (int) MathF.Floor(local.Y));
        return new TileRef(gridUid, indices, grid.Tiles.GetValueOrDefault(indices, Tile.Empty));
    }

    /// <summary>The set tiles whose centres lie in the circle.</summary>
    public IEnumerable<TileRef> GetTilesIntersecting(EntityUid uid, MapGridComponent grid, Circle circle)
    {
        foreach (var (indices, tile) in grid.Tiles.ToList())
        {
            if ((GridTileToWorldPos(uid, grid, indices) - circle.Position).Length() <= circle.Radius)
                yield return new TileRef(uid, indices, tile);
        }
    }

    public EntityCoordinates ToCenterCoordinates(TileRef tile, MapGridComponent? grid = null) => GridTileToLocal(tile.GridUid, grid!, tile.GridIndices);

    /// <summary>The entities anchored on the grid's tile.</summary>
    public AnchoredEntitiesEnumerator GetAnchoredEntities(Entity<Robust.Shared.Map.Components.MapGridComponent> grid, Vector2i indices)
    {
        var found = new List<EntityUid>();
        foreach (var child in Transform(grid.Owner).Children)
        {
            var xform = Transform(child);
            if (xform.Anchored && (int) MathF.Floor(xform.LocalPosition.X) == indices.X && (int) MathF.Floor(xform.LocalPosition.Y) == indices.Y)
                found.Add(child);
        }

        return new AnchoredEntitiesEnumerator(found);
    }

    private T System<T>() where T : IEntitySystem => EntityManager.System<T>();
}

public struct AnchoredEntitiesEnumerator(List<EntityUid> entities)
{
    private int _index;

    public bool MoveNext([NotNullWhen(true)] out EntityUid? uid)
    {
        uid = _index < entities.Count ? entities[_index++] : null;
        return uid != null;
    }
}

public class SharedTransformSystem : EntitySystem
{
    /// <summary>Fixes the entity to the tile it stands on.</summary>
    public bool AnchorEntity(EntityUid uid, TransformComponent? xform = null)
    {
        xform ??= Transform(uid);
        var pos = xform.LocalPosition;
        xform.LocalPosition = new Vector2(MathF.Floor(pos.X) + 0.5f, MathF.Floor(pos.Y) + 0.5f);
        xform.Anchored = true;
        return true;
    }

    /// <summary>An entity that becomes a grid is its own grid, and the grid of what stands on it.</summary>
    public override void Initialize()
    {
        SubscribeLocalEvent<MapGridComponent, ComponentStartup>((uid, _, _) => SetMap(uid, Transform(uid), Transform(uid).MapID, Transform(uid).MapUid));
    }

    /// <summary>
    /// No move or parent-change event is raised here, unlike the engine.
    /// </summary>
    public void SetCoordinates(EntityUid uid, EntityCoordinates coordinates)
    {
        var xform = Transform(uid);
        Detach(uid, xform);
        if (!Exists(coordinates.EntityId))
        {
            xform.LocalPosition = coordinates.Position;
            return;
        }

        var parent = Transform(coordinates.EntityId);
        xform.ParentUid = coordinates.EntityId;
        xform.LocalPosition = coordinates.Position;
        parent.Children.Add(uid);
        xform.GridUid = HasComp<MapGridComponent>(coordinates.EntityId) ? coordinates.EntityId : parent.GridUid;
        SetMap(uid, xform, parent.MapID, parent.MapUid);
    }

    public void SetMapCoordinates(EntityUid uid, MapCoordinates coordinates)
    {
        if (EntityManager.System<SharedMapSystem>().TryGetMap(coordinates.MapId, out var map))
            SetCoordinates(uid, new EntityCoordinates(map.Value, coordinates.Position));
    }

    /// <summary>Map coordinates as coordinates on their map.</summary>
    /// <summary>The map position relative to the entity.</summary>
    public EntityCoordinates ToCoordinates(Entity<TransformComponent?> entity, MapCoordinates coordinates)
        => new(entity.Owner, coordinates.Position - GetWorldPosition(entity.Owner));

    /// <summary>Parents the entity to the grid under it, or else its map.</summary>
    public void AttachToGridOrMap(EntityUid uid, TransformComponent? xform = null)
    {
        var coordinates = GetMapCoordinates(uid);
        SetCoordinates(uid, ToCoordinates(coordinates));
        if (IoCManager.Resolve<IMapManager>().TryFindGridAt(coordinates, out var grid, out _))
            SetCoordinates(uid, ToCoordinates(grid, coordinates));
    }

    public EntityCoordinates ToCoordinates(MapCoordinates coordinates)
        => EntityManager.System<SharedMapSystem>().TryGetMap(coordinates.MapId, out var map)
            ? new EntityCoordinates(map.Value, coordinates.Position)
            : new EntityCoordinates(EntityUid.Invalid, coordinates.Position);

    public EntityUid? GetGrid(EntityCoordinates coordinates)
        => HasComp<MapGridComponent>(coordinates.EntityId) ? coordinates.EntityId : CompOrNull<TransformComponent>(coordinates.EntityId)?.GridUid;

    public void SetLocalRotation(EntityUid uid, Angle angle) => Transform(uid).LocalRotation = angle;

    public Angle GetWorldRotation(EntityUid uid)
    {
        var xform = Transform(uid);
        var angle = xform.LocalRotation;
        for (var parent = xform.ParentUid; Exists(parent) && !HasComp<MapComponent>(parent); parent = Transform(parent).ParentUid)
            angle += Transform(parent).LocalRotation;
        return angle;
    }

    public Angle GetWorldRotation(TransformComponent xform) => GetWorldRotation(xform.Owner);

    public void SetWorldRotation(EntityUid uid, Angle angle)
        => SetLocalRotation(uid, angle - (GetWorldRotation(uid) - Transform(uid).LocalRotation));

    private void SetMap(EntityUid uid, TransformComponent xform, MapId mapId, EntityUid? mapUid)
    {
        xform.MapID = mapId;
        xform.MapUid = mapUid;
        xform.GridUid = HasComp<MapGridComponent>(uid) ? uid : Exists(xform.ParentUid) ? Transform(xform.ParentUid).GridUid : null;
        foreach (var child in xform.Children)
            SetMap(child, Transform(child), mapId, mapUid);
    }

    /// <summary>Takes the entity off its parent, into nullspace.</summary>
    public void Detach(EntityUid uid, TransformComponent xform)
    {
        if (Exists(xform.ParentUid))
            Transform(xform.ParentUid).Children.Remove(uid);
        xform.ParentUid = EntityUid.Invalid;
        if (!HasComp<MapComponent>(uid))
            SetMap(uid, xform, MapId.Nullspace, null);
    }

    /// <summary>Puts the entity where the target stands, beside it on the same parent.</summary>
    public void DropNextTo(EntityUid entity, EntityUid target) => SetCoordinates(entity, Transform(target).Coordinates);

    /// <summary>
    /// Local positions are summed up to the map and parent rotation is ignored, unlike the engine,
    /// which composes world matrices. Here a child at (1, 0) under a parent turned 90 degrees stays
    /// at the parent's position plus (1, 0).
    /// </summary>
    public Vector2 GetWorldPosition(EntityUid uid)
    {
        var xform = Transform(uid);
        var pos = xform.LocalPosition;
        for (var parent = xform.ParentUid; Exists(parent) && !HasComp<MapComponent>(parent); parent = Transform(parent).ParentUid)
            pos += Transform(parent).LocalPosition;
        return pos;
    }

    public Vector2 GetWorldPosition(TransformComponent xform) => GetWorldPosition(xform.Owner);

    public MapCoordinates GetMapCoordinates(EntityUid uid) => new(GetWorldPosition(uid), Transform(uid).MapID);

    public MapCoordinates GetMapCoordinates(TransformComponent xform) => GetMapCoordinates(xform.Owner);

    public MapCoordinates GetMapCoordinates(EntityUid uid, TransformComponent? xform) => GetMapCoordinates(uid);

    public MapCoordinates ToMapCoordinates(EntityCoordinates coordinates)
    {
        if (!Exists(coordinates.EntityId))
            return new MapCoordinates(coordinates.Position, MapId.Nullspace);
        var parent = GetMapCoordinates(coordinates.EntityId);
        var offset = HasComp<MapComponent>(coordinates.EntityId) ? Vector2.Zero : parent.Position;
        return new MapCoordinates(offset + coordinates.Position, parent.MapId);
    }

    /// <summary>Where the entity stands, relative to its map (a container's contents stand where the container does).</summary>
    public EntityCoordinates GetMoverCoordinates(EntityUid uid)
    {
        var xform = Transform(uid);
        return xform.MapUid is { } map ? new EntityCoordinates(map, GetWorldPosition(uid)) : xform.Coordinates;
    }

    public void Unanchor(EntityUid uid, TransformComponent? xform = null) => (xform ?? Transform(uid)).Anchored = false;

    public EntityUid? GetParentUid(EntityUid uid) => Transform(uid).ParentUid is { Valid: true } p ? p : null;

    public bool InRange(EntityCoordinates a, EntityCoordinates b, float range)
    {
        var ma = ToMapCoordinates(a);
        var mb = ToMapCoordinates(b);
        return ma.MapId != MapId.Nullspace && ma.InRange(mb, range);
    }

    public bool InRange(EntityUid a, EntityUid b, float range)
    {
        var ma = GetMapCoordinates(a);
        var mb = GetMapCoordinates(b);
        return ma.MapId != MapId.Nullspace && ma.InRange(mb, range);
    }
}

public sealed class MetaDataSystem : EntitySystem
{
    public void SetEntityName(EntityUid uid, string name, MetaDataComponent? meta = null) => (meta ?? MetaData(uid)).EntityName = name;

    public void SetEntityDescription(EntityUid uid, string description, MetaDataComponent? meta = null)
        => (meta ?? MetaData(uid)).EntityDescription = description;
}

public static class CoordinatesExtensions
{
    /// <summary>Within range of the other position on the same map.</summary>
    public static bool InRange(this MapCoordinates a, MapCoordinates b, float range)
        => a.MapId == b.MapId && (a.Position - b.Position).Length() <= range;

    /// <summary>The distance between positions on the same map.</summary>
    public static bool TryDistance(this EntityCoordinates a, IEntityManager entMan, SharedTransformSystem transform, EntityCoordinates b, out float distance)
    {
        var (ma, mb) = (transform.ToMapCoordinates(a), transform.ToMapCoordinates(b));
        distance = (ma.Position - mb.Position).Length();
        return ma.MapId == mb.MapId;
    }
}
