using Content.Shared.Station;
using Robust.Server.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Map;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class DistanceFromStationConditionSystem : PeriodicConditionSystem<DistanceFromStationCondition>
{
    [Dependency] private readonly SharedStationSystem _station = default!;
    [Dependency] private readonly TransformSystem _transform = default!;

    protected override void Check()
    {
        var coords = new List<MapCoordinates>();
        foreach (var ent in _station.GetStations())
        {
            // stations without a grid are ignored
            if (_station.GetLargestGrid(ent) is not { } grid)
                continue;

            coords.Add(_transform.GetMapCoordinates(grid));
        }

        // with no station grid there is nothing to measure from, so nobody progresses
        if (coords.Count == 0)
            return;

        foreach (var player in PlayerManager.Sessions)
        {
            if (player.AttachedEntity is not { } mob)
                continue;

            var coords2 = _transform.GetMapCoordinates(mob);
            // stays MaxValue when no station grid shares the player's map, and such players are
            // skipped
            var dist = float.MaxValue;
            foreach (var other in coords)
            {
                if (other.MapId != coords2.MapId)
                    continue;

                // only the nearest station grid on the same map counts
                dist = MathF.Min(dist, (other.Position - coords2.Position).Length());
            }

            if (dist == float.MaxValue)
                continue;

            foreach (var (proto, condition) in Entries)
            {
                // inclusive, so standing exactly at Distance counts
                if (dist >= condition.Distance)
                    Achievements.AddProgress(mob, proto, 1);
            }
        }
    }
}
