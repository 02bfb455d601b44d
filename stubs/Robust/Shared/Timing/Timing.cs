// Stand-in for the engine's game timing: Robust.Shared.Timing. Time moves only as the tick loop advances it.
namespace Robust.Shared.Timing;

[Serializable]
public readonly record struct GameTick(uint Value) : IComparable<GameTick>
{
    public static readonly GameTick Zero = new(0);
    public static readonly GameTick First = new(1);
    public int CompareTo(GameTick other) => Value.CompareTo(other.Value);
    public static bool operator <(GameTick a, GameTick b) => a.Value < b.Value;
    public static bool operator >(GameTick a, GameTick b) => a.Value > b.Value;
    public static bool operator <=(GameTick a, GameTick b) => a.Value <= b.Value;
    public static bool operator >=(GameTick a, GameTick b) => a.Value >= b.Value;
    public static GameTick operator +(GameTick a, uint b) => new(a.Value + b);
    public override string ToString() => Value.ToString();
}

public interface IGameTiming
{
    TimeSpan CurTime { get; }
    GameTick CurTick { get; }
    ushort TickRate { get; }
    TimeSpan TickPeriod { get; }
    float FrameTime { get; }
    bool IsFirstTimePredicted { get; }
    bool InPrediction { get; }
    bool ApplyingState { get; }
    bool Paused { get; set; }
}

public sealed class GameTiming : IGameTiming
{
    public TimeSpan CurTime { get; private set; }
    public GameTick CurTick { get; private set; } = GameTick.First;
    /// <summary>
    /// This stub fixes the rate at 30, unlike the engine, where it can change; TickPeriod is then
    /// 10,000,000 / 30 = 333,333 ticks, about 33.3 ms.
    /// </summary>
    public ushort TickRate => 30;
    public TimeSpan TickPeriod => TimeSpan.FromTicks(TimeSpan.TicksPerSecond / TickRate);
    public float FrameTime => (float) TickPeriod.TotalSeconds;
    /// <summary>
    /// These prediction flags never change here, unlike the engine's client during prediction.
    /// </summary>
    public bool IsFirstTimePredicted => true;
    public bool InPrediction => false;
    public bool ApplyingState => false;
    public bool Paused { get; set; }

    /// <summary>Called by the tick loop once per tick.</summary>
    public void AdvanceTick()
    {
        CurTick = new GameTick(CurTick.Value + 1);
        CurTime += TickPeriod;
    }
}
