/*
 * Every thirty seconds, sums the current supply of all power suppliers on each grid. It then
 * grants one progress step to each player mob standing on a grid whose total meets an entry's
 * Watts.
 */
using Content.Server.Power.Components;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class PowerSupplyConditionSystem : PeriodicConditionSystem<PowerSupplyCondition>
{
    protected override TimeSpan Interval => TimeSpan.FromSeconds(30);

    protected override void Check()
    {
        var sums = new Dictionary<EntityUid, float>();

        var enumerator = EntityQueryEnumerator<PowerSupplierComponent, TransformComponent>();
        while (enumerator.MoveNext(out _, out var supplier, out var xform))
        {
            // Suppliers that are not on a grid are left out of every sum.
            if (xform.GridUid is not {} gridUid)
                continue;

            sums[gridUid] = sums.GetValueOrDefault(gridUid) + supplier.CurrentSupply;
        }

        foreach (var player in PlayerManager.Sessions)
        {
            if (player.AttachedEntity is not { } mob)
                continue;

            if (Transform(mob).GridUid is not { } gridUid)
                continue;

            // A grid with no suppliers reads as 0, so it meets only a Watts threshold of 0 or
            // less.
            var power = sums.GetValueOrDefault(gridUid);
            foreach (var (proto, condition) in Entries)
            {
                if (power >= condition.Watts)
                    Achievements.AddProgress(mob, proto, 1);
            }
        }
    }
}
