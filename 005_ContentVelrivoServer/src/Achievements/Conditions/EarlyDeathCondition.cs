using Content.Velrivo.Server.Achievements;
using Content.Shared.Damage.Systems;
using Content.Shared.GameTicking;
using Content.Shared.Mobs;
using Robust.Shared.GameObjects;
using Robust.Shared.Timing;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Use this if you want a character to die early (for Nukie Operative for example)
/// </summary>
public sealed partial class EarlyDeathCondition : AchievementCondition
{
    [DataField]
    public TimeSpan Within = TimeSpan.FromSeconds(30);
}

public sealed class EarlyDeathConditionSystem : AchievementConditionSystem<EarlyDeathCondition>
{
    [Dependency] private readonly IGameTiming _timing = default!;

    // Entity UID -> spawn time. This dictionary is reset on round restart so the system
    // does not grow out of memory.
    private readonly Dictionary<EntityUid, TimeSpan> _spawnTimes = new();

    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<PlayerSpawnCompleteEvent>(OnSpawned);
        SubscribeLocalEvent<MobStateChangedEvent>(OnMobStateChanged);
        SubscribeLocalEvent<RoundRestartCleanupEvent>(OnRoundRestart);
    }

    private void OnSpawned(PlayerSpawnCompleteEvent ev)
    {
        // The indexer overwrites an earlier time if the same mob spawns again.
        _spawnTimes[ev.Mob] = _timing.CurTime;
    }

    private void OnMobStateChanged(MobStateChangedEvent args)
    {
        // Only care about transitions into the Dead state
        if (args.NewMobState != MobState.Dead)
            return;

        // Removing the entry makes each spawn count at most once, so a revived mob dying again
        // earns nothing, and mobs never seen spawning are ignored.
        if (!_spawnTimes.Remove(args.Target, out var spawnedAt))
            return;
        var lived = _timing.CurTime - spawnedAt;

        // our achievements are fine to just check this directly whenever a mob character dies
        foreach (var (proto, condition) in Entries)
        {
            // The bound is inclusive: with the default 30 seconds, a death at exactly 30.0 s still
            // counts. Each condition checks its own limit.
            if (lived <= condition.Within)
                Achievements.AddProgress(args.Target, proto);
        }
    }

    private void OnRoundRestart(RoundRestartCleanupEvent ev)
    {
        _spawnTimes.Clear();
    }
}
