/*
 * Every five seconds, adds one progress to each Lavaland-visit achievement for every session whose
 * attached entity is on a map carrying the Lavaland map component.
 */
using Content.Shared.Timing;
using Robust.Server.Player;
using Robust.Shared.Timing;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Achievement for visiting Lavaland.
/// </summary>
public sealed partial class LavalandVisitCondition : AchievementCondition
{
}

/// <summary>
/// Samples alive player-controlled entities while they are on a Lavaland map.
/// </summary>
public sealed class LavalandVisitConditionSystem : AchievementConditionSystem<LavalandVisitCondition>
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly IPlayerManager _player = default!;

    private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(5);

    private TimeSpan _nextCheck;

    /// <inheritdoc />
    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        // When no achievement uses this condition, nothing runs; _nextCheck starts at zero, so the
        // first update checks at once.
        if (Entries.Count == 0 || _timing.CurTime < _nextCheck)
            return;

        // Timed from the current time, so a late frame pushes later checks back.
        _nextCheck = _timing.CurTime + CheckInterval;

        foreach (var session in _player.Sessions)
        {
            if (session.AttachedEntity is not { } ent || Transform(ent).MapUid is not { } map)
                continue;

            // Adds progress on every check while the entity stays there, so sixty seconds gives
            // twelve increments.
            if (HasComp<Content.Shared._Lavaland.Procedural.Components.LavalandMapComponent>(map))
                ProgressAll(ent, 1);
        }
    }
}
