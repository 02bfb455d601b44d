/*
 * On every check, finds the distance from each player's mob to the nearest station's largest grid
 * on the same map. It then grants one progress step for each entry whose Distance that value meets
 * or exceeds.
 */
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
        // Station positions are gathered once per check and shared by all players; stations
        // without a largest grid are skipped.
        var stationCoords = new List<MapCoordinates>();
        foreach (var ent in _station.GetStations())
        {
            if (_station.GetLargestGrid(ent) is not { } grid)
                continue;

            stationCoords.Add(_transform.GetMapCoordinates(grid));
        }

        // With no station positions no player can be measured, so the whole check ends early.
        if (stationCoords.Count == 0)
            return;

        foreach (var player in PlayerManager.Sessions)
        {
            if (player.AttachedEntity is not { } mob)
                continue;

            var playerCoords = _transform.GetMapCoordinates(mob);
            var dist = float.MaxValue;
            foreach (var other in stationCoords)
            {
                if (other.MapId != playerCoords.MapId)
                    continue;

                dist = MathF.Min(dist, (other.Position - playerCoords.Position).Length());
            }

            // float.MaxValue still here means no station shares the player's map, so that player
            // gets no progress rather than counting as infinitely far.
            if (dist == float.MaxValue)
                continue;

            foreach (var (proto, condition) in Entries)
            {
                if (dist >= condition.Distance)
                    Achievements.AddProgress(mob, proto, 1);
            }
        }
    }
}
