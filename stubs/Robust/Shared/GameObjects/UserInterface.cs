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

    public void CloseUi(EntityUid uid, Enum key, EntityUid? actor, bool predicted = false)
    {
        if (actor is { } user && TryComp(uid, out UserInterfaceComponent? ui) && ui.Actors.TryGetValue(key, out var actors))
            actors.Remove(user);
    }

    /// <summary>The last state set for each window, by entity and key.</summary>
    public readonly Dictionary<(EntityUid, Enum), BoundUserInterfaceState> States = new();

    public void SetUiState(EntityUid uid, Enum key, BoundUserInterfaceState state)
        => States[(uid, key)] = state;

    /// <summary>A message from the actor's window, as the network would bring it in: refused when an attempt handler cancels.</summary>
    public bool RaiseUiMessage(EntityUid uid, Enum key, BoundUserInterfaceMessage message, EntityUid actor)
    {
        var attempt = new BoundUserInterfaceMessageAttempt(actor, message, key);
        RaiseLocalEvent(uid, attempt);
        if (attempt.Cancelled)
            return false;
        message.UiKey = key;
        message.Actor = actor;
        RaiseLocalEvent(uid, (object) message);
        return true;
    }
}

/// <summary>Raised on a window's entity before a message from it is handled; cancel to refuse it.</summary>
public sealed class BoundUserInterfaceMessageAttempt(EntityUid actor, BoundUserInterfaceMessage message, Enum uiKey) : CancellableEntityEventArgs
{
    public readonly EntityUid Actor = actor;
    public readonly BoundUserInterfaceMessage Message = message;
    public readonly Enum UiKey = uiKey;
}

/// <summary>Visual data an entity keeps by key for its client to draw.</summary>
[RegisterComponent]
public sealed partial class AppearanceComponent : Component
{
    public readonly Dictionary<Enum, object> Data = new();
}

public class SharedAppearanceSystem : EntitySystem
{
    public void SetData(EntityUid uid, Enum key, object value, AppearanceComponent? component = null)
    {
        component ??= EnsureComp<AppearanceComponent>(uid);
        component.Data[key] = value;
    }
}

/// <summary>Finds entities by distance.</summary>
public class EntityLookupSystem : EntitySystem
{
    [Robust.Shared.IoC.Dependency] private readonly SharedTransformSystem _transform = default!;

    public HashSet<EntityUid> GetEntitiesInRange(Robust.Shared.Map.MapCoordinates coordinates, float range)
    {
        var found = new HashSet<EntityUid>();
        var query = EntityQueryEnumerator<TransformComponent>();
        while (query.MoveNext(out var uid, out _))
        {
            var at = _transform.GetMapCoordinates(uid);
            if (at.MapId == coordinates.MapId && (at.Position - coordinates.Position).Length() <= range)
                found.Add(uid);
        }

        return found;
    }
}
