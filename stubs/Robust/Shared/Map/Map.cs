// Stand-in for the engine's map ids and coordinates: Robust.Shared.Map.
using System.Numerics;
using Robust.Shared.GameObjects;

namespace Robust.Shared.Map;

[Serializable]
public readonly record struct MapId(int Value)
{
    public static readonly MapId Nullspace = new(0);
    public override string ToString() => Value.ToString();
}

[Serializable]
public readonly record struct MapCoordinates(Vector2 Position, MapId MapId)
{
    public static readonly MapCoordinates Nullspace = new(Vector2.Zero, MapId.Nullspace);
    public MapCoordinates(float x, float y, MapId mapId) : this(new Vector2(x, y), mapId) { }
    public float X => Position.X;
    public float Y => Position.Y;
    public MapCoordinates Offset(Vector2 offset) => this with { Position = Position + offset };
}

/// <summary>A position relative to an entity: a map, a grid or any parent.</summary>
[Serializable]
public readonly record struct EntityCoordinates(EntityUid EntityId, Vector2 Position)
{
    public static readonly EntityCoordinates Invalid = new(EntityUid.Invalid, Vector2.Zero);
    public EntityCoordinates(EntityUid entityId, float x, float y) : this(entityId, new Vector2(x, y)) { }
    public float X => Position.X;
    public float Y => Position.Y;
    public bool IsValid(IEntityManager entityManager) => entityManager.EntityExists(EntityId);
    public EntityCoordinates Offset(Vector2 offset) => this with { Position = Position + offset };
}

/// <summary>Marks a map's root entity.</summary>
[RegisterComponent]
public sealed partial class MapComponent : Component
{
    public MapId MapId { get; set; }
    public bool MapInitialized { get; set; }
    public bool MapPaused { get; set; }
}

/// <summary>Entity coordinates as sent over the network.</summary>
[Serializable]
public readonly record struct NetCoordinates(NetEntity NetEntity, Vector2 Position);
