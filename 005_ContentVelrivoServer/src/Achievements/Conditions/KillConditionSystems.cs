using System.Linq;
using Content.Velrivo.Common.PlayerListener;
using Content.Server.Database;
using Content.Shared.EntityConditions;
using Content.Shared.GameTicking;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Components;
using Robust.Shared.Network;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Achievement for killing or incapacitating a player who then rage quits.
/// </summary>
public sealed partial class KillRageQuitCondition : AchievementCondition
{
}

/// <summary>
/// Resolves achievement attackers and distributes mob state changes to kill-related conditions.
/// </summary>
public sealed class KillConditionsSystem : EntitySystem
{
    [Dependency] private readonly AchievementSystem _achievements = default!;
    [Dependency] private readonly CausedMobStateConditionSystem _caused = default!;
    [Dependency] private readonly KilledBySameConditionSystem _killedBySame = default!;
    [Dependency] private readonly KillRageQuitConditionSystem _rageQuit = default!;

    /// <inheritdoc />
    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<MobStateChangedEvent>(OnMobStateChanged);
    }

    private void OnMobStateChanged(MobStateChangedEvent args)
    {
        // Only changes with a known origin into Dead or Critical count; recovering, or going back
        // to Alive, never gives progress.
        if (args.Origin is not { } origin || args.NewMobState is not (MobState.Dead or MobState.Critical))
            return;

        var attacker = _achievements.ResolveAttacker(origin);
        // Self-inflicted downing or death credits nobody.
        if (attacker == args.Target)
            return;

        // Critical and Dead both reach these two, but repeat-kill counting below takes deaths
        // only.
        _caused.OnCaused(attacker, args.Target, args.NewMobState);
        _rageQuit.OnCaused(attacker, args.Target);

        if (args.NewMobState == MobState.Dead)
            _killedBySame.OnKilled(attacker, args.Target);
    }
}

/// <summary>
/// Tracks combat-caused mob state changes for exact caused-kill/incap conditions.
/// </summary>
public sealed class CausedMobStateConditionSystem : AchievementConditionSystem<CausedMobStateCondition>
{
    [Dependency] private readonly SharedEntityConditionsSystem _conditions = default!;

    /// <summary>
    /// Attributes the passed mob state change to matching conditions.
    /// </summary>
    public void OnCaused(EntityUid attacker, EntityUid target, MobState state)
    {
        foreach (var entry in Entries)
        {
            var cond = entry.Comp;

            if (!cond.MobStates.Contains(state))
                continue;

            // A condition without target requirements matches every target.
            if (cond.TargetRequirements is { } reqs && !_conditions.TryConditions(target, reqs))
                continue;

            Achievements.AddProgress(attacker, entry.Prototype, 1);
        }
    }
}

/// <summary>
/// Tracks repeated kills by the same attacker/victim without resetting on unrelated kills.
/// </summary>
public sealed class KilledBySameConditionSystem : AchievementConditionSystem<KilledBySameCondition>
{
    private readonly Dictionary<(NetUserId Victim, NetUserId Attacker), int> _kills = new();

    /// <inheritdoc />
    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<RoundRestartCleanupEvent>(OnRoundRestart);
    }

    /// <summary>
    /// Records a killing blow from player-controlled sessions.
    /// </summary>
    public void OnKilled(EntityUid killer, EntityUid victim)
    {
        // Both sides need a player session, and two entities of the same user are skipped, so
        // killing your own other body never counts.
        if (Entries.Count == 0
            || !Achievements.TryGetSession(killer, out var attacker)
            || !Achievements.TryGetSession(victim, out var target)
            || attacker == target)
        {
            return;
        }

        // Keyed by user ids, not entities, so the count carries over respawns and resets only on
        // round restart.
        var key = (target.UserId, attacker.UserId);
        var kills = _kills.GetValueOrDefault(key) + 1;
        _kills[key] = kills;

        foreach (var entry in Entries)
        {
            // Exact equality triggers each condition once per pair: with Kills = 3, the third kill
            // adds progress and the fourth does not. Progress goes to the victim.
            if (kills == entry.Comp.Kills)
                Achievements.AddProgress(victim, entry.Prototype, 1);
        }
    }

    private void OnRoundRestart(RoundRestartCleanupEvent ev)
    {
        _kills.Clear();
    }
}

/// <summary>
/// Awards the exact directly caused kills whose targets are later recorded as player rage quits.
/// </summary>
public sealed class KillRageQuitConditionSystem : AchievementConditionSystem<KillRageQuitCondition>
{
    private readonly Dictionary<NetUserId, EntityUid> _lastAttacker = new();

    /// <inheritdoc />
    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<PlayerRageQuitEvent>(OnRageQuit);
        SubscribeLocalEvent<RoundRestartCleanupEvent>(OnRoundRestart);
    }

    /// <summary>
    /// Records the most recent direct attacker for a player-controlled victim.
    /// </summary>
    public void OnCaused(EntityUid attacker, EntityUid victim)
    {
        if (Entries.Count == 0 || !Achievements.TryGetSession(victim, out var session))
            return;

        // Each later Critical or Dead change overwrites this, so only the latest attacker is
        // credited.
        _lastAttacker[session.UserId] = attacker;
    }

    private void OnRageQuit(PlayerRageQuitEvent ev)
    {
        // Removing the record means one downing yields at most one award; a deleted attacker gets
        // nothing.
        if (!_lastAttacker.Remove(ev.UserId, out var attacker) || TerminatingOrDeleted(attacker))
            return;

        ProgressAll(attacker, 1);
    }

    private void OnRoundRestart(RoundRestartCleanupEvent ev)
    {
        // Clear possible stale references
        _lastAttacker.Clear();
    }
}
