// Stand-in for the engine's component network states: Robust.Shared.GameObjects. Nothing is sent; systems build and apply states when asked.
using Robust.Shared.Player;
using Robust.Shared.Timing;

namespace Robust.Shared.GameObjects;

public interface IComponentState;

/// <summary>A state that holds only what changed since an earlier one.</summary>
public interface IComponentDeltaState<TState> : IComponentState where TState : IComponentState
{
    void ApplyToFullState(TState fullState);
    TState CreateNewFullState(TState fullState);
}

[Serializable]
public abstract class ComponentState : IComponentState;

/// <summary>Raised on a component to get the state a player who last saw it at <see cref="FromTick"/> needs.</summary>
[ByRefEvent]
public struct ComponentGetState(ICommonSession? player, GameTick fromTick)
{
    public readonly ICommonSession? Player = player;
    public readonly GameTick FromTick = fromTick;
    public IComponentState? State = null;
}

/// <summary>Raised on a component to apply a received state.</summary>
[ByRefEvent]
public readonly struct ComponentHandleState(IComponentState? current, IComponentState? next)
{
    public IComponentState? Current { get; } = current;
    public IComponentState? Next { get; } = next;
}
