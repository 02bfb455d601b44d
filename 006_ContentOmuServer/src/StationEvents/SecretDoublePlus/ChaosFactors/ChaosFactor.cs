/*
 * Base for chaos sources that report a chaos rate, which the base converts into an amount for the
 * time elapsed. Subclasses implement CalculateChaos; callers invoke CalculateTimeAdjustedChaos,
 * which throttles by Interval, multiplies the rate by elapsed seconds and records a metric.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Timing;

namespace Content.Omu.Server.StationEvents.SecretDoublePlus.ChaosFactors;

[ImplicitDataDefinitionForInheritors]
public abstract partial class ChaosFactor
{
    [Dependency] private readonly IGameTiming _timing = default!;

    /// <summary>
    /// Zero means the factor is computed on every call, using the frame time.
    /// </summary>
    [DataField]
    public TimeSpan Interval;

    /// <summary>
    /// Zero doubles as "never run", so the first call only starts the timer.
    /// </summary>
    private TimeSpan _lastRun = TimeSpan.Zero;

    protected abstract float CalculateChaos(ChaosContext context);

    public virtual void Initialize()
    {
        // Subclasses must call this before using their own dependency fields.
        IoCManager.InjectDependencies(this);
    }

    public float CalculateTimeAdjustedChaos(ChaosContext context)
    {
        var curTime = _timing.CurTime;
        if (_lastRun == TimeSpan.Zero)
            _lastRun = curTime;

        // We have not waited long enough between calculating for this rule
        if ((curTime - _lastRun) < Interval)
            return 0;

        // Use frame time if we are running constantly, or if we skipped a tick sorta
        var runTime = context.FrameTime;
        if (Interval != TimeSpan.Zero)
        {
            // Example: Interval 5 s, last run at 100 s, now 106 s. runTime is 6, so a rate of 2
            // yields 12 chaos.
            runTime = (float) (curTime - _lastRun).TotalSeconds;
        }

        _lastRun = curTime;

        var chaos = CalculateChaos(context) * runTime;

        SecretDoublePlusMetrics.ChaosFactor.WithLabels(GetType().Name, chaos < 0f ? SecretDoublePlusMetrics.Negative : SecretDoublePlusMetrics.Positive).Inc(MathF.Abs(chaos));

        return chaos;
    }
}

public sealed record ChaosContext(float FrameTime, float Ramping);
