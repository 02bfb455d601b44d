/*
 * Collects player spawns as they happen, then on the next Update sends each spawned player who is
 * still in game with a live body a one-off intro naming their body, job or antagonist role and
 * station, followed by a list of coworkers or antagonist teammates. PlayerSpawnCompleteEvent fills
 * a pending queue, and Update resolves that queue into a second list in one pass, so coworker
 * matching only sees players from the same batch; both lists are then cleared. Each listed entity
 * gets a per-session PVS override so the client can see it, and Update removes these overrides
 * once their shared end time passes.
 */
using System.Linq;
using Content.Velrivo.Shared.RoundIntro;
using Content.Server.Antag.Components;
using Content.Shared.GameTicking;
using Content.Shared.Mind;
using Content.Shared.Mind.Components;
using Content.Shared.Roles;
using Robust.Server.GameStates;
using Robust.Shared.Configuration;
using Robust.Shared.Enums;
using Robust.Shared.GameStates;
using Robust.Shared.Map;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;
using Robust.Shared.Timing;

namespace Content.Velrivo.Server.RoundIntro;

public sealed class RoundIntroSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly IPrototypeManager _proto = default!;
    [Dependency] private readonly PvsOverrideSystem _pvsOverride = default!;
    [Dependency] private readonly SharedMindSystem _mind = default!;
    [Dependency] private readonly SharedRoleSystem _role = default!;
    [Dependency] private readonly IConfigurationManager _cfg = default!;

    // plenty for even the biggest crew, but caps the awkward case of every single crewmate showing up
    private const int MaxCoworkers = 12;
    /// <summary>
    /// How long each listed entity stays force-sent to a viewer; an intro sent at CurTime 100 s
    /// keeps its overrides until an Update at or after 120 s.
    /// </summary>
    private static readonly TimeSpan OverrideDuration = TimeSpan.FromSeconds(20);

    /// <summary>
    /// Raw spawn data captured at spawn time; Mob is the entity spawned for the player, which may
    /// no longer be the body they hold when intros are sent.
    /// </summary>
    private readonly record struct PendingIntro(
        ICommonSession Session,
        EntityUid Mob,
        ProtoId<JobPrototype>? Job,
        EntityUid Station,
        bool LateJoin,
        AlternateJobTitle? AltTitle);

    /// <summary>
    /// A pending intro checked against the session's current state; AntagBody is true when the
    /// attached entity is no longer the spawned mob.
    /// </summary>
    private readonly record struct ResolvedIntro(
        PendingIntro Pending,
        EntityUid Entity,
        EntityUid? Mind,
        ProtoId<AntagPrototype>? Antag,
        bool AntagBody);

    /// <summary>
    /// One PVS override granted to Session for Entity, removed by Update once CurTime reaches
    /// EndTime.
    /// </summary>
    private readonly record struct TimedOverride(
        EntityUid Entity,
        ICommonSession Session,
        TimeSpan EndTime);

    private readonly List<PendingIntro> _pending = new();
    /// <summary>
    /// Filled and cleared inside the same Update, so it only ever holds the current batch while
    /// coworker lists are built from it.
    /// </summary>
    private readonly List<ResolvedIntro> _resolved = new();
    private readonly List<TimedOverride> _overrides = new();

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<PlayerSpawnCompleteEvent>(OnSpawnComplete);
        SubscribeLocalEvent<RoundRestartCleanupEvent>(OnRoundRestart);
    }

    /// <summary>
    /// Drops queued intros and tracked overrides so nothing from the previous round is sent or
    /// expired in the next.
    /// </summary>
    private void OnRoundRestart(RoundRestartCleanupEvent ev)
    {
        _pending.Clear();
        _overrides.Clear();
    }

    private void OnSpawnComplete(PlayerSpawnCompleteEvent ev)
    {
        ProtoId<JobPrototype>? jobId = null;
        AlternateJobTitle? altTitle = null;
        // A job id unknown to the prototype manager is dropped, leaving both the job and alternate
        // title null for the intro.
        if (ev.JobId != null && _proto.HasIndex<JobPrototype>(ev.JobId))
        {
            jobId = new ProtoId<JobPrototype>(ev.JobId);
            altTitle = ev.Profile.TryGetAlternateTitle(ev.JobId, _proto, _cfg);
        }

        _pending.Add(new PendingIntro(ev.Player, ev.Mob, jobId, ev.Station, ev.LateJoin, altTitle));
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        // Intros are deferred to Update so spawns that arrive together are batched and can list
        // each other as coworkers.
        if (_pending.Count > 0)
        {
            SendIntros();
            _pending.Clear();
            _resolved.Clear();
        }

        if (_overrides.Count == 0)
            return;

        var now = _timing.CurTime;
        // Walks backwards so RemoveAt does not shift entries not yet visited.
        for (var i = _overrides.Count - 1; i >= 0; i--)
        {
            var entry = _overrides[i];
            if (entry.EndTime > now)
                continue;

            // Overrides on entities already being deleted are only forgotten, not removed from
            // PVS.
            if (!TerminatingOrDeleted(entry.Entity))
                _pvsOverride.RemoveSessionOverride(entry.Entity, entry.Session);

            _overrides.RemoveAt(i);
        }
    }

    /// <summary>
    /// Runs in two passes: the first keeps only sessions still in game with a live attached entity
    /// and looks up their mind and antagonist role, the second sends intros using the whole
    /// resolved batch.
    /// </summary>
    private void SendIntros()
    {
        foreach (var pending in _pending)
        {
            if (pending.Session.Status != SessionStatus.InGame)
                continue;
            if (pending.Session.AttachedEntity is not { } body || TerminatingOrDeleted(body))
                continue;

            var mind = _mind.TryGetMind(pending.Session, out var mindId, out _) ? mindId : (EntityUid?)null;
            // A session without a mind gets no antagonist lookup, so Antag stays null.
            var antag = mind is { } m ? GetAntag(m) : null;
            _resolved.Add(new ResolvedIntro(pending, body, mind, antag, body != pending.Mob));
        }

        // Computed once so all overrides from this batch expire together.
        var endTime = _timing.CurTime + OverrideDuration;
        foreach (var intro in _resolved)
        {
            var pending = intro.Pending;

            // A player now in a different body gets no job or station; the location is the name of
            // the grid the body stands on, and the list sent is antagonist teammates instead of
            // coworkers.
            if (intro.AntagBody)
            {
                RaiseNetworkEvent(new RoundIntroEvent(
                    GetNetEntity(intro.Entity),
                    Name(intro.Entity),
                    null,
                    intro.Antag,
                    true,
                    GetLocation(intro.Entity),
                    pending.LateJoin,
                    null), pending.Session.Channel);

                if (intro.Mind is { } antagMind)
                    SendCoworkers(pending.Session, GetTeammates(antagMind), true, endTime);
                continue;
            }

            RaiseNetworkEvent(new RoundIntroEvent(
                GetNetEntity(intro.Entity),
                Name(intro.Entity),
                pending.Job,
                intro.Antag,
                false,
                Name(pending.Station),
                pending.LateJoin,
                pending.AltTitle), pending.Session.Channel);

            // Late joiners get no coworker list, and GetCoworkers also leaves them out of other
            // players' lists.
            if (!pending.LateJoin)
                SendCoworkers(pending.Session, GetCoworkers(intro), false, endTime);
        }
    }

    /// <summary>
    /// Does nothing for an empty list; otherwise each entity is force-sent to this session and
    /// tracked for expiry before the list is sent, so the client can resolve the net entities it
    /// names.
    /// </summary>
    private void SendCoworkers(
        ICommonSession session,
        List<(EntityUid Entity, RoundIntroCoworker Coworker)> coworkers,
        bool teammates,
        TimeSpan endTime)
    {
        if (coworkers.Count == 0)
            return;

        var list = new List<RoundIntroCoworker>(coworkers.Count);
        foreach (var (entity, coworker) in coworkers)
        {
            list.Add(coworker);
            _pvsOverride.AddSessionOverride(entity, session);
            _overrides.Add(new TimedOverride(entity, session, endTime));
        }

        RaiseNetworkEvent(new RoundIntroCoworkersEvent(list, teammates), session.Channel);
    }

    private List<(EntityUid Entity, RoundIntroCoworker Coworker)> GetCoworkers(ResolvedIntro intro)
    {
        var list = new List<(EntityUid Entity, RoundIntroCoworker Coworker)>();
        // No job, or a job in no primary department, yields an empty list.
        if (intro.Pending.Job is not { } job)
            return list;

        var departments = GetDepartments(job);
        if (departments.Count == 0)
            return list;

        foreach (var other in _resolved)
        {
            // Capped at MaxCoworkers in _resolved order; with 15 matches only the first 12 are
            // kept.
            if (list.Count >= MaxCoworkers)
                break;

            // Sessions are compared by reference to skip the player's own entry; a coworker must
            // be a roundstart spawn still in its spawned body, on the same station, whose job sits
            // in one of the player's primary departments.
            if (ReferenceEquals(other.Pending.Session, intro.Pending.Session) ||
                other.AntagBody ||
                other.Pending.LateJoin ||
                other.Pending.Station != intro.Pending.Station ||
                other.Pending.Job is not { } otherJob ||
                !SharesDepartment(departments, otherJob))
            {
                continue;
            }

            list.Add((
                other.Entity,
                new RoundIntroCoworker(GetNetEntity(other.Entity), Name(other.Entity), otherJob, null, other.Pending.AltTitle)));
        }

        return list;
    }

    /// <summary>
    /// Finds active game rules with antag selection that assigned this mind, and lists the owned
    /// entities of the other minds in those rules along with their antagonist role.
    /// </summary>
    private List<(EntityUid Entity, RoundIntroCoworker Coworker)> GetTeammates(EntityUid mindId)
    {
        var list = new List<(EntityUid Entity, RoundIntroCoworker Coworker)>();

        var query = EntityQueryEnumerator<AntagSelectionComponent, Content.Shared.GameTicking.Components.ActiveGameRuleComponent>();
        while (query.MoveNext(out var selection, out _))
        {
            if (!ContainsMind(selection, mindId))
                continue;

            foreach (var (otherMind, _) in selection.AssignedMinds)
            {
                // The cap counts across all matching rules, so later rules add nothing once 12
                // entities are listed.
                if (list.Count >= MaxCoworkers)
                    return list;

                if (otherMind == mindId)
                    continue;

                // Minds with no owned entity, or whose entity is being deleted, are skipped.
                if (!TryComp(otherMind, out Content.Shared.Mind.MindComponent? mindComp) ||
                    mindComp.OwnedEntity is not { } ownedEntity ||
                    TerminatingOrDeleted(ownedEntity))
                {
                    continue;
                }

                list.Add((
                    ownedEntity,
                    new RoundIntroCoworker(GetNetEntity(ownedEntity), Name(ownedEntity), null, GetAntag(otherMind), null)));
            }
        }

        return list;
    }

    private static bool ContainsMind(AntagSelectionComponent selection, EntityUid mindId)
    {
        foreach (var (otherMind, _) in selection.AssignedMinds)
        {
            if (otherMind == mindId)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first antagonist role whose prototype id is a known AntagPrototype, or null if
    /// none qualifies.
    /// </summary>
    private ProtoId<AntagPrototype>? GetAntag(EntityUid mindId)
    {
        foreach (var role in _role.MindGetAllRoleInfo((mindId, null)))
        {
            if (!role.Antagonist)
                continue;

            if (_proto.HasIndex<AntagPrototype>(role.Prototype))
                return new ProtoId<AntagPrototype>(role.Prototype);
        }

        return null;
    }

    /// <summary>
    /// Null when the entity is not on a grid.
    /// </summary>
    private string? GetLocation(EntityUid entity)
    {
        if (Transform(entity).GridUid is not { } grid)
            return null;

        return Name(grid);
    }

    /// <summary>
    /// Only primary departments count, so a job listed solely in non-primary departments returns an
    /// empty list and gets no coworkers.
    /// </summary>
    private List<DepartmentPrototype> GetDepartments(ProtoId<JobPrototype> job)
    {
        var list = new List<DepartmentPrototype>();

        foreach (var dept in _proto.EnumeratePrototypes<DepartmentPrototype>())
        {
            if (dept.Primary && dept.Roles.Contains(job))
                list.Add(dept);
        }

        return list;
    }

    /// <summary>
    /// True if any of the given departments also lists the other job, so two jobs in one primary
    /// department match.
    /// </summary>
    private static bool SharesDepartment(List<DepartmentPrototype> departments, ProtoId<JobPrototype> job)
    {
        foreach (var dept in departments)
        {
            if (dept.Roles.Contains(job))
                return true;
        }

        return false;
    }
}
