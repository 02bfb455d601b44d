/*
 * Grants a department achievement at round end when no one in the condition's department died this
 * round and every current member with a mind is alive and reported as escaping by the emergency
 * shuttle system. Deaths go into a per-department set as mobs become Dead, are read at round end,
 * and are cleared on round restart cleanup. On success, every player with an attached entity gets
 * progress, not only the department's members.
 */
using System.Linq;
using Content.Server.GameTicking;
using Content.Server.Shuttles.Systems;
using Content.Shared.Mind.Components;
using Content.Shared.Mind;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Systems;
using Content.Shared.Roles;
using Content.Shared.Roles.Jobs;
using Robust.Server.Player;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Prototypes;
using Content.Shared.GameTicking;
namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class CommandProtectedConditionSystem : AchievementConditionSystem<CommandProtectedCondition>
{
    [Dependency] private readonly IPlayerManager _player = default!;
    [Dependency] private readonly SharedJobSystem _jobs = default!;
    [Dependency] private readonly SharedMindSystem _mind = default!;
    [Dependency] private readonly MobStateSystem _mobState = default!;
    [Dependency] private readonly EmergencyShuttleSystem _emergency = default!;

    // Departments that lost someone to death this round.
    private readonly HashSet<ProtoId<DepartmentPrototype>> _deaths = new();

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<MobStateChangedEvent>(OnMobStateChanged);
        SubscribeLocalEvent<RoundEndTextAppendEvent>(OnRoundEnd);
        SubscribeLocalEvent<RoundRestartCleanupEvent>(OnRoundRestart);
    }

    /// <summary>
    /// A mind is in the department if its job id resolves and any of that job's departments matches
    /// by ID; a mind with no job, or whose departments can't be found, is in none.
    /// </summary>
    private bool InDepartment(EntityUid mindId, ProtoId<DepartmentPrototype> department)
    {
        if (_jobs.MindTryGetJobId(mindId, out var job) && job != null)
        {
            if (_jobs.TryGetAllDepartments(job.Value.Id, out var departments))
                return departments.Any(d => d.ID == department.Id);
        }

        return false;
    }

    private void OnMobStateChanged(MobStateChangedEvent args)
    {
        // Only transitions to Dead matter; if several conditions share a department, the set keeps
        // one entry for it.
        if (args.NewMobState != MobState.Dead || Entries.Count == 0)
            return;

        // A body with no mind never counts as a department death.
        if (!_mind.TryGetMind(args.Target, out var mindId, out _))
            return;

        foreach (var (_, condition) in Entries)
        {
            if (InDepartment(mindId, condition.Department))
                _deaths.Add(condition.Department);
        }
    }

    private void OnRoundEnd(RoundEndTextAppendEvent ev)
    {
        foreach (var (achievement, condition) in Entries)
        {
            if (_deaths.Contains(condition.Department))
                continue;

            // alive records whether any member was found at all; without it, a department with
            // nobody present would pass.
            var alive = false;
            var evacuated = true;
            // Anyone in or under the department, alive and evacuating, must have made it
            foreach (var session in _player.Sessions)
            {
                if (session.AttachedEntity is not { } uid ||
                    !_mind.TryGetMind(uid, out var mindId, out _))
                {
                    continue;
                }

                if (!InDepartment(mindId, condition.Department))
                    continue;

                alive = true;
                if (!_mobState.IsAlive(uid) || !_emergency.IsTargetEscaping(uid))
                    evacuated = false;
            }

            // For example, two members escaping and one left behind sets evacuated to false and
            // skips this achievement; a department with no members leaves alive false.
            if (!alive || !evacuated)
                continue;

            foreach (var session in _player.Sessions)
            {
                if (session.AttachedEntity is { } uid)
                    Achievements.AddProgress(uid, achievement);
            }
        }
    }

    private void OnRoundRestart(RoundRestartCleanupEvent ev)
    {
        _deaths.Clear();
    }
}
