/*
 * Sets achievement progress to the whole hours played on each condition's tracker. This is
 * recomputed whenever a session's play time updates or its achievement data loads.
 */
using Content.Server.Players.PlayTimeTracking;
using Content.Shared.Players.PlayTimeTracking;
using Robust.Shared.IoC;
using Robust.Shared.Player;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class PlaytimeConditionSystem : AchievementConditionSystem<PlaytimeCondition>
{
    [Dependency] private readonly PlayTimeTrackingManager _playTime = null!;

    public override void Initialize()
    {
        base.Initialize();

        _playTime.SessionPlayTimeUpdated += CheckSession;
        Achievements.SessionLoaded += CheckSession;
    }

    public override void Shutdown()
    {
        base.Shutdown();

        _playTime.SessionPlayTimeUpdated -= CheckSession;
        Achievements.SessionLoaded -= CheckSession;
    }

    private void CheckSession(ICommonSession session)
    {
        // Sessions without tracker times keep their current progress.
        if (!_playTime.TryGetTrackerTimes(session, out var times))
            return;

        foreach (var (prototype, condition) in Entries)
        {
            // The cast truncates, so 2.9 hours gives 2, and a tracker with no recorded time gives
            // zero.
            var hours = (int) times.GetValueOrDefault(condition.Tracker.Id).TotalHours;
            Achievements.SetDerivedProgress(session, prototype, hours);
        }
    }
}
