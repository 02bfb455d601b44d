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

/// <summary>The windows an entity offers, by key, and who has each open.</summary>
[RegisterComponent]
public sealed partial class UserInterfaceComponent : Component
{
    public readonly Dictionary<Enum, InterfaceData> Interfaces = new();
    public readonly Dictionary<Enum, List<EntityUid>> Actors = new();
}

public sealed record InterfaceData(string ClientType);

public class SharedUserInterfaceSystem : EntitySystem
{
    public bool HasUi(EntityUid uid, Enum key, UserInterfaceComponent? ui = null)
        => Resolve(uid, ref ui, false) && ui.Interfaces.ContainsKey(key);

    /// <summary>Opens the window for the actor, when the entity has it.</summary>
    public void OpenUi(EntityUid uid, Enum key, EntityUid? actor, bool predicted = false)
    {
        if (actor is not { } user || !TryComp(uid, out UserInterfaceComponent? ui) || !ui.Interfaces.ContainsKey(key))
            return;
        if (!ui.Actors.TryGetValue(key, out var actors))
            ui.Actors[key] = actors = new List<EntityUid>();
        if (!actors.Contains(user))
            actors.Add(user);
    }
}
