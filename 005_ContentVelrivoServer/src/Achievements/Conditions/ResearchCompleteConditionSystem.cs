/*
 * Gives research-complete progress to players on a station once its technology database has
 * unlocked every non-hidden technology in its supported disciplines. Each database change rescans
 * all technology prototypes. Completed databases are remembered until round-restart cleanup, so
 * later changes award nothing more.
 */
using Content.Shared.GameTicking;
using Content.Shared.Research.Components;
using Content.Shared.Research.Prototypes;
using Content.Shared.Station;
using Robust.Server.Player;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class ResearchCompleteConditionSystem : SessionsConditionSystem<ResearchCompleteCondition>
{
    [Dependency] private IPrototypeManager _proto = default!;

    [Dependency] private SharedStationSystem _station = default!;

    // prevent multiple console machines on the same station that get the achievement get it twice
    private readonly HashSet<EntityUid> _completed = new();

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<TechnologyDatabaseComponent, TechnologyDatabaseModifiedEvent>(OnDatabaseModified);

        SubscribeLocalEvent<RoundRestartCleanupEvent>(OnRoundRestart);
    }

    private void OnDatabaseModified(Entity<TechnologyDatabaseComponent> ent, ref TechnologyDatabaseModifiedEvent args)
    {
        var supportedDisciplines = ent.Comp.SupportedDisciplines;
        var unlocked = ent.Comp.UnlockedTechnologies;

        // Nothing happens when no entries track this condition, no discipline is supported, or
        // this database was already rewarded.
        if (Entries.Count == 0 || supportedDisciplines.Count == 0 || _completed.Contains(ent))
            return;

        foreach (var proto in _proto.EnumeratePrototypes<TechnologyPrototype>())
        {
            // One visible technology in a supported discipline that is still locked means research
            // is incomplete.
            if (!proto.Hidden && supportedDisciplines.Contains(proto.Discipline) && !unlocked.Contains(proto.ID))
                return;
        }

        // completed research
        _completed.Add(ent);
        var station = _station.GetOwningStation(ent);
        foreach (var session in PlayerManager.Sessions)
        {
            if (session.AttachedEntity is not {} uid)
                continue;

            // Players are matched by owning station, and two null stations count as equal.
            if (_station.GetOwningStation(uid) != station)
                continue;

            ProgressAll(uid, 1);
        }
    }

    private void OnRoundRestart(RoundRestartCleanupEvent ev)
    {
        // Clearing the set lets databases earn the award again next round.
        _completed.Clear();
    }
}
