/*
 * When a nuke explodes or a supermatter delaminates, each player whose attached entity stands on
 * an affected grid gets one point of catastrophe progress. A nuke affects every grid of its owning
 * station, and a delamination affects only the grid the supermatter is on. Both handlers pass
 * those grids to ProgressOnGrid, which scans all player sessions.
 */
using Content.Server.Nuke;
using Content.Shared.Station.Components;
using Content.Velrivo.Shared.Supermatter.Events;
using Robust.Server.Player;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class CatastropheConditionSystem : AchievementConditionSystem<CatastropheCondition>
{
    [Dependency] private readonly IPlayerManager _player = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<NukeExplodedEvent>(OnNukeExploded);
        SubscribeLocalEvent<SupermatterDelaminatedEvent>(OnDelaminated);
    }

    /// <summary>
    /// Each grid of the owning station is compared with each player's GridUid in ProgressOnGrid.
    /// </summary>
    private void OnNukeExploded(NukeExplodedEvent ev)
    {
        // If the owning station has no StationDataComponent, nobody progresses.
        if (TryComp<StationDataComponent>(ev.OwningStation, out var station))
        {
            // A player stands on at most one grid, so each player gains at most one point per
            // nuke, even on a station with several grids.
            foreach (var grid in station.Grids)
                ProgressOnGrid(grid);
        }
    }

    private void OnDelaminated(SupermatterDelaminatedEvent ev)
    {
        // A supermatter that is not on any grid gives no progress.
        if (Transform(ev.Supermatter).GridUid is {} uid)
            ProgressOnGrid(uid);
    }

    private void ProgressOnGrid(EntityUid grid)
    {
        foreach (var session in _player.Sessions)
        {
            // Sessions with no attached entity are skipped.
            if (session.AttachedEntity is not {} ent)
                continue;

            if (Transform(ent).GridUid != grid)
                continue;

            ProgressAll(ent, 1);
        }
    }
}
