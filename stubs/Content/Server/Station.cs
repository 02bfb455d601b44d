// Stand-in for the base game's server stations: Content.Server.Station (stations themselves are in Content.Shared.Station).
namespace Content.Server.Station.Components
{
    /// <summary>On a grid that is part of a station proper.</summary>
    [RegisterComponent]
    public sealed partial class BecomesStationComponent : Component;
}

namespace Content.Server.Station.Systems
{
    using Content.Shared.Maps;
    using Content.Shared.Physics;
    using Robust.Shared.Map.Components;

    /// <summary>The server's stations: their open tiles.</summary>
    public sealed class StationSystem : Content.Shared.Station.SharedStationSystem
    {
        [Dependency] private readonly TurfSystem _turf = default!;

        public IEnumerable<Vector2i> OpenTiles(EntityUid grid)
        {
            var comp = Comp<MapGridComponent>(grid);
            return comp.Tiles.Where(t => !t.Value.IsEmpty && !_turf.IsTileBlocked(grid, t.Key, CollisionGroup.Impassable, comp))
                .Select(t => t.Key).ToList();
        }
    }
}
