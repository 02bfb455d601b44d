/*
 * Server system that decides when achievement progress counts and forwards AchievementManager
 * results to clients. Configuration variables switch it on and set the save interval, while round
 * events mark the round as excluded at start, as ended on the round-end message, and trigger a
 * save on restart. Entity-based progress passes through CanProgress and the condition's
 * requirements before reaching the manager; session-based progress uses the lighter session check.
 * Unlock and load notifications from the manager are resent as a network event and as public C#
 * events, and Update, restart and shutdown all flush data through SaveAll.
 */
using System.Diagnostics.CodeAnalysis;
using Content.Velrivo.Common.CCVar;
using Content.Velrivo.Shared.Achievements;
using Content.Server.GameTicking;
using Content.Server.GameTicking.Events;
using Content.Server.Maps;
using Content.Server.Mind;
using Content.Server.Roles;
using Content.Server.Ghost;
using Content.Shared.EntityConditions;
using Content.Shared.GameTicking;
using Content.Shared.Ghost;
using Content.Shared.Mind;
using Content.Shared.Mind.Components;
using Content.Shared.Projectiles;
using Content.Shared.Roles;
using Content.Shared.Roles.Components;
using Robust.Server.Player;
using Robust.Shared.Configuration;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;
using Robust.Shared.Timing;

namespace Content.Velrivo.Server.Achievements;

public sealed class AchievementSystem : EntitySystem
{
    [Dependency] private AchievementManager _manager = default!;
    [Dependency] private IConfigurationManager _cfg = default!;
    [Dependency] private IGameTiming _timing = default!;
    [Dependency] private IGameMapManager _gameMap = default!;
    [Dependency] private IPlayerManager _player = default!;
    [Dependency] private GameTicker _ticker = default!;
    [Dependency] private SharedMindSystem _mind = default!;
    [Dependency] private SharedRoleSystem _roles = default!;
    [Dependency] private SharedEntityConditionsSystem _conditions = default!;

    /// <summary>
    /// Mirrors the enable variable; every progress path checks it first.
    /// </summary>
    private bool _enabled;
    /// <summary>
    /// Recomputed only at round start from the excluded preset and map lists.
    /// </summary>
    private bool _roundExcluded;
    /// <summary>
    /// Set by the round-end message and cleared at the next round start, so progress stops between
    /// those two events.
    /// </summary>
    private bool _roundEnded;

    public event Action<ICommonSession>? SessionLoaded;
    public event Action<ICommonSession, AchievementPrototype>? AchievementUnlocked;

    private TimeSpan _saveInterval;
    /// <summary>
    /// Starts at zero, so the first Update after startup saves immediately.
    /// </summary>
    private TimeSpan _nextSave;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeNetworkEvent<RequestAchievementsEvent>(OnRequest);

        SubscribeLocalEvent<RoundStartingEvent>(OnRoundStarting);
        SubscribeLocalEvent<RoundRestartCleanupEvent>(OnRoundRestart);
        SubscribeLocalEvent<RoundEndMessageEvent>(OnRoundEndMessage);

        // The trailing true applies the current value at once, so both fields are set before any
        // progress or Update runs.
        Subs.CVar(_cfg, GoobCVars.AchievementsEnabled, value => _enabled = value, true);
        Subs.CVar(_cfg,
            GoobCVars.AchievementsSaveInterval,
            value => _saveInterval = TimeSpan.FromSeconds(value),
            true);

        // Handlers are removed in Shutdown before the final save, so no unlock messages go out
        // during that save.
        _manager.Unlocked += OnUnlocked;
        _manager.PlayerLoaded += OnPlayerLoaded;
        _manager.RefreshStats();
    }

    public override void Shutdown()
    {
        base.Shutdown();

        _manager.Unlocked -= OnUnlocked;
        _manager.PlayerLoaded -= OnPlayerLoaded;
        _manager.SaveAll();
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        // A zero save interval makes this save on every tick.
        if (_timing.CurTime < _nextSave)
            return;

        _nextSave = _timing.CurTime + _saveInterval;
        _manager.SaveAll();
    }

    private void OnRequest(RequestAchievementsEvent ev, EntitySessionEventArgs args)
    {
        // The state is built for, and sent only to, the requesting session.
        RaiseNetworkEvent(new AchievementsStateEvent(_manager.BuildState(args.SenderSession)), args.SenderSession);
    }

    private void OnRoundStarting(RoundStartingEvent ev)
    {
        var excludedPresets = _cfg.GetCVar(GoobCVars.AchievementsExcludedPresets)
            .Split(',', StringSplitOptions.TrimEntries);

        var excludedMaps = _cfg.GetCVar(GoobCVars.AchievementsExcludedMaps)
            .Split(',', StringSplitOptions.TrimEntries);

        // && binds tighter than ||, so the round is excluded if either the preset ID or the
        // selected map ID is listed; CurrentPreset falls back to Preset when null.
        _roundExcluded = (_ticker.CurrentPreset ?? _ticker.Preset) is { } preset &&
                         Array.IndexOf(excludedPresets, preset.ID) >= 0 ||
                         _gameMap.GetSelectedMap() is { } map &&
                         Array.IndexOf(excludedMaps, map.ID) >= 0;

        _roundEnded = false;
        _manager.RefreshStats();
    }

    private void OnRoundEndMessage(RoundEndMessageEvent ev)
    {
        _roundEnded = true;
    }

    private void OnRoundRestart(RoundRestartCleanupEvent ev)
    {
        _manager.SaveAll();
    }

    private void OnUnlocked(ICommonSession session, AchievementPrototype proto)
    {
        // The unlock message goes only to the unlocking session, then local listeners are told.
        RaiseNetworkEvent(new AchievementUnlockedEvent(_manager.BuildData(session, proto)), session);
        AchievementUnlocked?.Invoke(session, proto);
    }

    private void OnPlayerLoaded(ICommonSession session)
    {
        SessionLoaded?.Invoke(session);
    }

    /// <summary>
    /// A projectile with a shooter resolves to the shooter one level deep; anything else, including
    /// a projectile without a shooter, returns origin unchanged.
    /// </summary>
    public EntityUid ResolveAttacker(EntityUid origin)
    {
        if (TryComp<ProjectileComponent>(origin, out var projectile) &&
            projectile.Shooter is { } shooter)
        {
            return shooter;
        }

        return origin;
    }

    public bool TryGetSession(EntityUid player, [NotNullWhen(true)] out ICommonSession? session)
    {
        session = null;

        return _mind.TryGetMind(player, out _, out var mindComp) &&
               _player.TryGetSessionById(mindComp.UserId, out session);
    }

    /// <summary>
    /// Returns false while session may already be non-null when the player holds no qualifying
    /// role; callers must rely on the return value only.
    /// </summary>
    public bool CanProgress(EntityUid player, [NotNullWhen(true)] out ICommonSession? session)
    {
        session = null;

        if (!_enabled ||
            _roundExcluded ||
            _roundEnded ||
            HasComp<GhostComponent>(player) ||
            !_mind.TryGetMind(player, out var mindEntity, out var mindComp) ||
            !_player.TryGetSessionById(mindComp.UserId, out session))
        {
            return false;
        }

        // Only minds with a job, a ghost-role marker, or an antagonist role can progress.
        return _roles.MindHasRole<JobRoleComponent>(mindEntity) ||
               _roles.MindHasRole<GhostRoleMarkerRoleComponent>(mindEntity) ||
               _roles.MindIsAntagonist(mindEntity);
    }

    /// <summary>
    /// Does not look at round exclusion or round end, so callers that need those must test them
    /// separately.
    /// </summary>
    public bool CanProgress(ICommonSession session)
    {
        return _enabled && _manager.IsLoaded(session);
    }

    public void AddProgress(EntityUid player, AchievementPrototype proto, int amount = 1)
    {
        if (!CanProgress(player, out var session))
            return;

        if (proto.Condition.Requirements is { } requirements &&
            !_conditions.TryConditions(player, requirements))
        {
            return;
        }

        _manager.AddProgress(session, proto, amount);
    }

    public void AddProgress(ICommonSession session, AchievementPrototype proto, int amount = 1)
    {
        // Adds the round checks that the session-only CanProgress leaves out.
        if (!CanProgress(session) || _roundExcluded || _roundEnded)
            return;

        _manager.AddProgress(session, proto, amount);
    }

    /// <summary>
    /// Unlike AddProgress, this path still applies while the round is excluded or has ended, as
    /// long as achievements are enabled and the session is loaded.
    /// </summary>
    public void SetDerivedProgress(ICommonSession session, AchievementPrototype proto, int value)
    {
        if (!CanProgress(session))
            return;

        _manager.SetDerivedProgress(session, proto, value);
    }

    /// <summary>
    /// Looked up by prototype ID.
    /// </summary>
    public bool IsUnlocked(ICommonSession session, AchievementPrototype proto) =>
        _manager.IsUnlocked(session, proto.ID);

    public int CountUnlocked(
        ICommonSession session,
        ProtoId<AchievementCategoryPrototype>? category = null) =>
        _manager.CountUnlocked(session, category);
}
