// Stand-in for the engine's entity event bus: Robust.Shared.GameObjects.
using System.Collections.Concurrent;
using System.Reflection;
using Robust.Shared.Player;

namespace Robust.Shared.GameObjects;

public delegate void EntityEventHandler<in T>(T ev);
public delegate void EntityEventRefHandler<T>(ref T ev);
public delegate void ComponentEventHandler<in TComp, in TEvent>(EntityUid uid, TComp component, TEvent args) where TComp : IComponent;
public delegate void ComponentEventRefHandler<in TComp, TEvent>(EntityUid uid, TComp component, ref TEvent args) where TComp : IComponent;
public delegate void EntityEventRefHandler<TComp, TEvent>(Entity<TComp> ent, ref TEvent args) where TComp : IComponent;
public delegate void EntitySessionEventHandler<in T>(T msg, EntitySessionEventArgs args);

public sealed class EntitySessionEventArgs(ICommonSession senderSession)
{
    public ICommonSession SenderSession { get; } = senderSession;
}

public readonly struct EntitySessionMessage<T>(EntitySessionEventArgs args, T message)
{
    public EntitySessionEventArgs EventArgs { get; } = args;
    public T Message { get; } = message;
}

public interface IEventBus
{
    void RaiseEvent<T>(ref T args);
    void RaiseLocalEvent<T>(EntityUid uid, ref T args, bool broadcast = false);
    void RaiseLocalEvent(EntityUid uid, object args, bool broadcast = false);
    void RaiseComponentEvent<T>(EntityUid uid, IComponent component, ref T args);
    void RaiseNetworkEventFromSession(object message, ICommonSession session);
}

/// <summary>Holds every subscription: directed (per component type), broadcast and network, each kept in before/after order.</summary>
public sealed class EntityEventBus(EntityManager entityManager) : IEventBus
{
    internal delegate void RefInvoker<T>(EntityUid uid, IComponent? comp, ref T ev);

    private sealed class Subscription(Type owner, Type? compType, Type[]? before, Type[]? after, Delegate invoker, int order, MethodInfo? handler = null)
    {
        public readonly MethodInfo? Handler = handler;
        public readonly Type Owner = owner;
        public readonly Type? CompType = compType;
        public readonly Type[] Before = before ?? [];
        public readonly Type[] After = after ?? [];
        public readonly Delegate Invoker = invoker;
        public readonly int Order = order;
    }

    private sealed class SubList
    {
        public readonly List<Subscription> Items = new();
        public Subscription[] Ordered = [];
        public bool Dirty;
    }

    private readonly Dictionary<Type, SubList> _directed = new();
    private readonly Dictionary<Type, SubList> _broadcast = new();
    private readonly Dictionary<Type, List<Action<object, EntitySessionEventArgs>>> _network = new();
    private readonly ConcurrentDictionary<(Type, string), MethodInfo> _raiseByType = new();
    private int _order;

    private void Add(Dictionary<Type, SubList> dict, Type evType, Subscription sub)
    {
        if (!dict.TryGetValue(evType, out var list))
            dict[evType] = list = new SubList();
        var same = list.Items.FirstOrDefault(s => sub.CompType != null && s.CompType == sub.CompType && s.Owner == sub.Owner);
        // The same handler subscribed again (by hand and by attribute) is one subscription.
        if (same != null && same.Handler != null && same.Handler == sub.Handler)
            return;
        // Only a second subscription from the same system is rejected here, and a repeat of the
        // very same handler is dropped without an error. The engine throws on any second directed
        // subscription of one component type to one event type, whichever system makes it.
        if (same != null)
            throw new InvalidOperationException($"Duplicate subscription of {sub.Owner.Name} to {sub.CompType.Name}/{evType.Name}");
        list.Items.Add(sub);
        list.Dirty = true;
    }

    /// <summary>How many handlers the system has subscribed to the directed event.</summary>
    public int DirectedHandlers(Type owner, Type evType)
        => _directed.TryGetValue(evType, out var list) ? list.Items.Count(s => s.Owner == owner) : 0;

    internal void SubscribeDirected<TEvent>(Type owner, Type compType, RefInvoker<TEvent> invoker, Type[]? before, Type[]? after, MethodInfo? handler = null)
        => Add(_directed, typeof(TEvent), new Subscription(owner, compType, before, after, invoker, _order++, handler));

    internal void SubscribeBroadcast<TEvent>(Type owner, RefInvoker<TEvent> invoker, Type[]? before, Type[]? after)
        => Add(_broadcast, typeof(TEvent), new Subscription(owner, null, before, after, invoker, _order++));

    internal void SubscribeNetwork(Type evType, Action<object, EntitySessionEventArgs> handler)
    {
        if (!_network.TryGetValue(evType, out var list))
            _network[evType] = list = new();
        list.Add(handler);
    }

    internal void UnsubscribeAll(Type owner)
    {
        foreach (var list in _directed.Values.Concat(_broadcast.Values))
        {
            if (list.Items.RemoveAll(s => s.Owner == owner) > 0)
                list.Dirty = true;
        }
    }

    private static Subscription[] Sort(List<Subscription> items)
    {
        static bool Matches(Type owner, Type[] targets) => targets.Any(t => t.IsAssignableFrom(owner));

        var remaining = items.OrderBy(s => s.Order).ToList();
        var result = new List<Subscription>(remaining.Count);
        while (remaining.Count > 0)
        {
            // The first subscription that nothing left has to come before.
            var next = remaining.FirstOrDefault(s => !remaining.Any(o => o != s &&
                (Matches(s.Owner, o.Before) || Matches(o.Owner, s.After))));
            if (next == null)
                throw new InvalidOperationException($"Event ordering cycle among {string.Join(", ", remaining.Select(s => s.Owner.Name))}");
            result.Add(next);
            remaining.Remove(next);
        }

        return result.ToArray();
    }

    private static Subscription[] Get(Dictionary<Type, SubList> dict, Type evType)
    {
        if (!dict.TryGetValue(evType, out var list))
            return [];
        if (list.Dirty)
        {
            list.Ordered = Sort(list.Items);
            list.Dirty = false;
        }

        return list.Ordered;
    }

    public void RaiseEvent<T>(ref T args)
    {
        foreach (var sub in Get(_broadcast, typeof(T)))
            ((RefInvoker<T>) sub.Invoker)(EntityUid.Invalid, null, ref args);
    }

    public void RaiseLocalEvent<T>(EntityUid uid, ref T args, bool broadcast = false)
    {
        foreach (var sub in Get(_directed, typeof(T)))
        {
            if (entityManager.TryGetComponent(uid, sub.CompType!, out var comp))
                ((RefInvoker<T>) sub.Invoker)(uid, comp, ref args);
        }

        if (broadcast)
            RaiseEvent(ref args);
    }

    /// <summary>Raised only to the subscriptions for this one component: lifecycle events.</summary>
    public void RaiseComponentEvent<T>(EntityUid uid, IComponent component, ref T args)
    {
        foreach (var sub in Get(_directed, typeof(T)))
        {
            if (sub.CompType!.IsInstanceOfType(component))
                ((RefInvoker<T>) sub.Invoker)(uid, component, ref args);
        }
    }

    /// <summary>Raises an event whose type is known only at run time, as the generic form would.</summary>
    public void RaiseLocalEvent(EntityUid uid, object args, bool broadcast = false)
        => Dispatch(args, nameof(RaiseBoxed), uid, broadcast);

    public void RaiseEvent(object args) => Dispatch(args, nameof(RaiseBoxedBroadcast), EntityUid.Invalid, true);

    private void Dispatch(object args, string method, EntityUid uid, bool broadcast)
    {
        var type = args.GetType();
        var generic = _raiseByType.GetOrAdd((type, method), key => typeof(EntityEventBus)
            .GetMethod(key.Item2, BindingFlags.NonPublic | BindingFlags.Instance)!.MakeGenericMethod(key.Item1));
        try
        {
            generic.Invoke(this, [uid, args, broadcast]);
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    private void RaiseBoxed<T>(EntityUid uid, object args, bool broadcast)
    {
        var typed = (T) args;
        RaiseLocalEvent(uid, ref typed, broadcast);
    }

    private void RaiseBoxedBroadcast<T>(EntityUid uid, object args, bool broadcast)
    {
        var typed = (T) args;
        RaiseEvent(ref typed);
    }

    /// <summary>A network event in from a player, as the engine receives it.</summary>
    public void RaiseNetworkEventFromSession(object message, ICommonSession session)
    {
        if (!_network.TryGetValue(message.GetType(), out var list))
            return;
        var args = new EntitySessionEventArgs(session);
        foreach (var handler in list.ToArray())
            handler(message, args);
    }
}
