// Stand-in for the base game's coordinate helpers: Content.Shared.Coordinates.
using Robust.Shared.Map;

namespace Content.Shared.Coordinates;

public static class EntityCoordinatesExtensions
{
    /// <summary>The entity's own origin.</summary>
    public static EntityCoordinates ToCoordinates(this EntityUid id) => new(id, System.Numerics.Vector2.Zero);
}
