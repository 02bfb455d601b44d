/*
 * At round end, calls AddProgress for every entry on each player session's attached entity,
 * skipping entries whose MaxRoundDuration the round has exceeded.
 */
using Content.Server.GameTicking;
using Robust.Server.Player;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <inheritdoc/>
public sealed partial class RoundEndConditionSystem : AchievementConditionSystem<RoundEndCondition>
{
    [Dependency] private IPlayerManager _player = default!;
    [Dependency] private GameTicker _ticker = default!;

    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<RoundEndTextAppendEvent>(OnRoundEnd);
    }

    private void OnRoundEnd(RoundEndTextAppendEvent ev)
    {
        // The duration is read once, so every session and entry is checked against the same value.
        var duration = _ticker.RoundDuration();
        // go through all players and add progress for each valid condition
        foreach (var session in _player.Sessions)
        {
            // Sessions with no attached entity get no progress.
            if (session.AttachedEntity is not {} attached)
                continue;

            foreach (var (proto, condition) in Entries)
            {
                // A null MaxRoundDuration means no limit; with a 30-minute max, a 45-minute round
                // skips that entry.
                if (condition.MaxRoundDuration is {} max && duration > max)
                    continue;

                Achievements.AddProgress(attached, proto);
            }
        }
    }
}
