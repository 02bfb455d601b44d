/*
 * Counts the checks in a row in which each player's mob floats directly on an FTL map, outside any
 * grid. Progress is granted once when that streak reaches an entry's Checks value.
 */
using Content.Shared.Shuttles.Components;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class LostInFtlConditionSystem : PeriodicConditionSystem<LostInFtlCondition>
{
    // how many checks in a row each player has been drifting in FTL
    private readonly Dictionary<EntityUid, int> _drifting = new();
    protected override void Check()
    {
        var newDrifting = new HashSet<EntityUid>();
        foreach (var player in PlayerManager.Sessions)
        {
            if (player.AttachedEntity is not { } mob)
                continue;

            var xform = Transform(mob);
            // Only a mob whose parent is the FTL map itself counts; a mob on a shuttle grid is
            // skipped.
            if (xform.GridUid != null || xform.MapUid is not {} mapUid || xform.ParentUid != mapUid || !HasComp<FTLMapComponent>(mapUid))
                continue;

            newDrifting.Add(mob);
            var lost = _drifting.GetValueOrDefault(mob) + 1;
            _drifting[mob] = lost;

            foreach (var (proto, condition) in Entries)
            {
                // Equality rather than >= makes each entry fire once per streak; with Checks 3,
                // progress comes on the third check only.
                if (lost == condition.Checks)
                    Achievements.AddProgress(mob, proto, 1);
            }
        }

        // Streaks of mobs not seen drifting in this check are dropped, so leaving FTL restarts the
        // count at 1; the keys are copied because removing from the dictionary while enumerating
        // it would throw.
        foreach (var uid in new List<EntityUid>(_drifting.Keys) )
        {
            if (!newDrifting.Contains(uid))
                _drifting.Remove(uid);
        }
    }
}
