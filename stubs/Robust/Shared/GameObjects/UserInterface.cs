// Stand-in for the engine's user-interface messages and states: Robust.Shared.GameObjects.
namespace Robust.Shared.GameObjects;

/// <summary>A message from a player's open window, raised on the window's entity.</summary>
[Serializable]
public abstract class BoundUserInterfaceMessage : EntityEventArgs
{
    public Enum UiKey { get; set; } = default!;
    public NetEntity Entity { get; set; }

    /// <summary>The entity of the player who sent it.</summary>
    public EntityUid Actor { get; set; }
}

/// <summary>What the server sends a window to show.</summary>
[Serializable]
public abstract class BoundUserInterfaceState;
