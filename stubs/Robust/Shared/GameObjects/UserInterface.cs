// Stand-in for the engine's user-interface messages and states, and its lookups by range: Robust.Shared.GameObjects.
using Robust.Shared.Maths;
using Robust.Shared.Serialization.Manager.Attributes;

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

/// <summary>The windows an entity offers, by key (<c>enum.PaintUiKey.Key</c> in YAML).</summary>
[RegisterComponent]
public sealed partial class UserInterfaceComponent : Component
{
    [DataField]
    public Dictionary<Enum, InterfaceData> Interfaces = new();
}

/// <summary>The client's window class for a key.</summary>
[DataDefinition]
public sealed partial class InterfaceData
{
    [DataField("type")]
    public string ClientType = "";
}

/// <summary>Raised on the window's entity when a player's window closes.</summary>
public sealed class BoundUIClosedEvent : BoundUserInterfaceMessage;

/// <summary>Sent by a player's client to close its window.</summary>
[Serializable]
public sealed class CloseBoundInterfaceMessage : BoundUserInterfaceMessage;

/// <summary>The network event a player's client sends: a window message for an entity's window.</summary>
[Serializable]
public sealed class BoundUIWrapMessage(NetEntity entity, BoundUserInterfaceMessage message, Enum uiKey) : EntityEventArgs
{
    public NetEntity Entity { get; } = entity;
    public BoundUserInterfaceMessage Message { get; } = message;
    public Enum UiKey { get; } = uiKey;
}

/// <summary>
/// Keeps which players have which entity's windows open. A message from a player's client is raised
/// on the entity, as from the player's attached entity, only while that player has the window open.
/// </summary>
public class SharedUserInterfaceSystem : EntitySystem
{
    private readonly Dictionary<(EntityUid Entity, Enum Key), HashSet<EntityUid>> _open = new();

    public override void Initialize()
    {
        base.Initialize();
        SubscribeNetworkEvent<BoundUIWrapMessage>(OnMessage);
    }

    public bool HasUi(EntityUid uid, Enum key, UserInterfaceComponent? ui = null)
        => Resolve(uid, ref ui, false) && ui.Interfaces.ContainsKey(key);

    /// <summary>Opens the window for the actor, when the entity has it.</summary>
    public void OpenUi(EntityUid uid, Enum key, EntityUid? actor, bool predicted = false)
    {
        if (actor is { } user)
            TryOpenUi(uid, key, user, predicted);
    }

    public bool IsUiOpen(EntityUid uid, Enum key, EntityUid actor)
        => _open.TryGetValue((uid, key), out var actors) && actors.Contains(actor);

    /// <summary>Opens the window for the actor, when the entity has it.</summary>
    public bool TryOpenUi(EntityUid uid, Enum key, EntityUid actor, bool predicted = false)
    {
        if (!HasUi(uid, key) || !Exists(actor))
            return false;
        if (!_open.TryGetValue((uid, key), out var actors))
            _open[(uid, key)] = actors = new();
        actors.Add(actor);
        return true;
    }

    public void CloseUi(EntityUid uid, Enum key, EntityUid actor, bool predicted = false)
    {
        if (!_open.TryGetValue((uid, key), out var actors) || !actors.Remove(actor))
            return;
        RaiseLocalEvent(uid, new BoundUIClosedEvent { UiKey = key, Entity = GetNetEntity(uid), Actor = actor });
    }

    private void OnMessage(BoundUIWrapMessage msg, EntitySessionEventArgs args)
    {
        if (args.SenderSession.AttachedEntity is not { } actor ||
            !TryGetEntity(msg.Entity, out var uid) || !IsUiOpen(uid.Value, msg.UiKey, actor))
        {
            return;
        }

        var message = msg.Message;
        message.UiKey = msg.UiKey;
        message.Entity = msg.Entity;
        message.Actor = actor;
        if (message is CloseBoundInterfaceMessage)
            CloseUi(uid.Value, msg.UiKey, actor);
        else
            RaiseUiMessage(uid.Value, msg.UiKey, message, actor);
    }

    /// <summary>A message to the actor's window, sent to the actor's player.</summary>
    public void ServerSendUiMessage(EntityUid uid, Enum key, BoundUserInterfaceMessage message, EntityUid actor)
    {
        message.UiKey = key;
        message.Entity = GetNetEntity(uid);
        message.Actor = actor;
        RaiseNetworkEvent(message, actor);
    }

    /// <summary>The last state set for each window, by entity and key.</summary>
    public readonly Dictionary<(EntityUid, Enum), BoundUserInterfaceState> States = new();

    public void SetUiState(EntityUid uid, Enum key, BoundUserInterfaceState state)
        => States[(uid, key)] = state;

    /// <summary>A message from the window of the actor the message names.</summary>
    public bool RaiseUiMessage(EntityUid uid, Enum key, BoundUserInterfaceMessage message)
        => RaiseUiMessage(uid, key, message, message.Actor);

    /// <summary>A message from the actor's window, as the network would bring it in: refused when an attempt handler cancels.</summary>
    public bool RaiseUiMessage(EntityUid uid, Enum key, BoundUserInterfaceMessage message, EntityUid actor)
    {
        var attempt = new BoundUserInterfaceMessageAttempt(actor, message, key) { Target = uid };
        RaiseLocalEvent(uid, attempt, true);
        if (attempt.Cancelled)
            return false;
        message.UiKey = key;
        message.Actor = actor;
        RaiseLocalEvent(uid, (object) message);
        return true;
    }
}

public abstract partial class EntitySystem
{
    public sealed partial class Subscriptions
    {
        /// <summary>Subscribes the window messages of one key on entities with the component.</summary>
        public void BuiEvents<TComp>(Enum key, Action<BuiEventSubscriber<TComp>> subscribe) where TComp : IComponent
            => subscribe(new BuiEventSubscriber<TComp>(System, key));
    }

    public sealed class BuiEventSubscriber<TComp>(EntitySystem system, Enum key) where TComp : IComponent
    {
        public void Event<TEvent>(EntityEventRefHandler<TComp, TEvent> handler) where TEvent : BoundUserInterfaceMessage
            => system.Bus.SubscribeDirected(system.GetType(), typeof(TComp), (EntityUid uid, IComponent? comp, ref TEvent ev) =>
            {
                if (Equals(ev.UiKey, key))
                    handler(new Entity<TComp>(uid, (TComp) comp!), ref ev);
            }, null, null);
    }
}

/// <summary>Raised on a window's entity before a message from it is handled; cancel to refuse it.</summary>
public sealed class BoundUserInterfaceMessageAttempt(EntityUid actor, BoundUserInterfaceMessage message, Enum uiKey) : CancellableEntityEventArgs
{
    public readonly EntityUid Actor = actor;
    public readonly BoundUserInterfaceMessage Message = message;
    public readonly Enum UiKey = uiKey;

    /// <summary>The entity whose window it is.</summary>
    public EntityUid Target { get; init; }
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

[Flags]
public enum LookupFlags : byte
{
    None = 0,
    Approximate = 1 << 0,
    Dynamic = 1 << 1,
    Static = 1 << 2,
    Sundries = 1 << 3,
    Contained = 1 << 4,
    Uncontained = Dynamic | Static | Sundries,
    All = Contained | Uncontained,
}

/// <summary>Finds entities by distance from a point; an entity takes up the tile-sized box around its position.</summary>
public class EntityLookupSystem : EntitySystem
{
    [Robust.Shared.IoC.Dependency] private readonly SharedTransformSystem _transform = default!;
    [Robust.Shared.IoC.Dependency] private readonly Robust.Shared.Containers.SharedContainerSystem _container = default!;

    public HashSet<EntityUid> GetEntitiesInRange(Robust.Shared.Map.MapCoordinates coordinates, float range)
    {
        var found = new HashSet<EntityUid>();
        var query = EntityQueryEnumerator<TransformComponent>();
        while (query.MoveNext(out var uid, out _))
        {
            var at = _transform.GetMapCoordinates(uid);
            if (at.InRange(coordinates, range))
                found.Add(uid);
        }

        return found;
    }

    public void GetEntitiesInRange<T>(Robust.Shared.Map.MapId mapId, System.Numerics.Vector2 position, float range,
        HashSet<Entity<T>> entities, LookupFlags flags = LookupFlags.Uncontained) where T : IComponent
    {
        var query = EntityQueryEnumerator<T>();
        while (query.MoveNext(out var uid, out var comp))
        {
            var at = _transform.GetMapCoordinates(uid);
            if (at.MapId == mapId && at.MapId != Robust.Shared.Map.MapId.Nullspace &&
                (at.Position - position).Length() <= range && Matches(uid, flags))
                entities.Add(new Entity<T>(uid, comp));
        }
    }

    public void GetEntitiesInRange<T>(Robust.Shared.Map.MapCoordinates coordinates, float range, HashSet<Entity<T>> entities,
        LookupFlags flags = LookupFlags.Uncontained) where T : IComponent
        => GetEntitiesInRange(coordinates.MapId, coordinates.Position, range, entities, flags);

    public void GetEntitiesInRange<T>(Robust.Shared.Map.EntityCoordinates coordinates, float range, HashSet<Entity<T>> entities,
        LookupFlags flags = LookupFlags.Uncontained) where T : IComponent
        => GetEntitiesInRange(_transform.ToMapCoordinates(coordinates), range, entities, flags);

    /// <summary>Contained entities only with Contained; with Static or Dynamic alone, only bodies of that kind.</summary>
    private bool Matches(EntityUid uid, LookupFlags flags)
    {
        if ((flags & LookupFlags.Contained) == 0 && _container.IsEntityInContainer(uid))
            return false;
        var isStatic = Transform(uid).Anchored ||
                       TryComp(uid, out Robust.Shared.Physics.Components.PhysicsComponent? body) && body.BodyType == Robust.Shared.Physics.BodyType.Static;
        if ((flags & LookupFlags.Uncontained) == LookupFlags.Static)
            return isStatic;
        if ((flags & LookupFlags.Uncontained) == LookupFlags.Dynamic)
            return !isStatic;
        return true;
    }

    /// <summary>The entities within range of the entity, not the entity itself.</summary>
    public void GetEntitiesInRange(EntityUid uid, float range, HashSet<EntityUid> entities, LookupFlags flags = LookupFlags.Uncontained)
    {
        foreach (var found in GetEntitiesInRange(_transform.GetMapCoordinates(uid), range))
        {
            if (found != uid && Matches(found, flags))
                entities.Add(found);
        }
    }

    public HashSet<Entity<T>> GetEntitiesInRange<T>(Robust.Shared.Map.MapCoordinates coordinates, float range, LookupFlags flags = LookupFlags.Uncontained) where T : IComponent
    {
        var entities = new HashSet<Entity<T>>();
        GetEntitiesInRange(coordinates, range, entities, flags);
        return entities;
    }

    public HashSet<Entity<T>> GetEntitiesInRange<T>(Robust.Shared.Map.EntityCoordinates coordinates, float range, LookupFlags flags = LookupFlags.Uncontained) where T : IComponent
    {
        var entities = new HashSet<Entity<T>>();
        GetEntitiesInRange(coordinates, range, entities, flags);
        return entities;
    }

    public Box2 GetWorldAABB(EntityUid uid)
        => Box2.CenteredAround(_transform.GetWorldPosition(uid), System.Numerics.Vector2.One);
}
