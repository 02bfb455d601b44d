/*
 * Base for achievement condition systems that poll on a timer: Update calls the subclass's Check
 * at most once per Interval, which is five seconds unless overridden.
 */
using Robust.Server.Player;
using Robust.Shared.IoC;
using Robust.Shared.Timing;

namespace Content.Velrivo.Server.Achievements.Conditions;

public abstract class PeriodicConditionSystem<T> : AchievementConditionSystem<T> where T : AchievementCondition
{
    [Dependency] protected readonly IGameTiming Timing = default!;
    [Dependency] protected readonly IPlayerManager PlayerManager = default!;

    private TimeSpan _nextCheck;

    // override if you need to check less/more often
    protected virtual TimeSpan Interval => TimeSpan.FromSeconds(5);

    protected abstract void Check();

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        // Nothing runs while no entries are registered; _nextCheck starts at zero, so the first
        // check happens on the first update that has entries.
        if (Entries.Count == 0 || Timing.CurTime < _nextCheck)
            return;

        _nextCheck = Timing.CurTime + Interval;
        Check();
    }
}
