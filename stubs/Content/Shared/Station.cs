// Stand-in for the base game's stations: Content.Shared.Station. A station is an entity that lists its grids.
using Content.Shared.Station.Components;
using Robust.Shared.Map.Components;

namespace Content.Shared.Station.Components
{
    [RegisterComponent]
    public sealed partial class StationDataComponent : Component
    {
        [ViewVariables]
        public readonly HashSet<EntityUid> Grids = new();
    }

    /// <summary>On a grid: the station it belongs to.</summary>
    [RegisterComponent]
    public sealed partial class StationMemberComponent : Component
    {
        [ViewVariables]
        public EntityUid Station;
    }
}

namespace Content.Shared.Station
{
    public class SharedStationSystem : EntitySystem
    {
        public List<EntityUid> GetStations()
        {
            var stations = new List<EntityUid>();
            var query = EntityQueryEnumerator<StationDataComponent>();
            while (query.MoveNext(out var uid, out _))
                stations.Add(uid);
            return stations;
        }

        /// <summary>The station grid with the most tiles.</summary>
        public EntityUid? GetLargestGrid(EntityUid station)
        {
            if (!TryComp<StationDataComponent>(station, out var data))
                return null;
            return data.Grids.Where(g => HasComp<MapGridComponent>(g)).OrderByDescending(g => Comp<MapGridComponent>(g).Tiles.Count).Select(g => (EntityUid?) g).FirstOrDefault();
        }

        /// <summary>The station whose grids hold the entity.</summary>
        public EntityUid? GetOwningStation(EntityUid? entity, TransformComponent? xform = null)
        {
            if (entity is not { } uid || (xform ?? Transform(uid)).GridUid is not { } grid)
                return null;
            var query = EntityQueryEnumerator<StationDataComponent>();
            while (query.MoveNext(out var station, out var data))
            {
                if (data.Grids.Contains(grid))
                    return station;
            }

            return null;
        }
    }
}
