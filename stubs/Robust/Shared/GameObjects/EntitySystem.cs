// Stand-in for the engine's entity systems: Robust.Shared.GameObjects.
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Robust.Shared.Analyzers;
using Robust.Shared.IoC;
using Robust.Shared.Log;
using Robust.Shared.Map;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;

namespace Robust.Shared.GameObjects;

public interface IEntitySystem
{
    void Initialize();
    void Update(float frameTime);
    void Shutdown();
}

/// <summary>Subscribes the method to a network event: (TEvent msg, EntitySessionEventArgs args) or (TEvent msg).</summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class SubscribeNetworkEventAttribute : Attribute;

/// <summary>Subscribes the method by its form: a network event when it takes EntitySessionEventArgs, else a local one.</summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class EventSubscriptionAttribute : Attribute;

public abstract partial class EntitySystem : IEntitySystem
{
    [Dependency] protected readonly IEntityManager EntityManager = default!;
    [Dependency] private readonly ILogManager _logManager = default!;
    [Dependency] private readonly INetworkOutbox _outbox = default!;

    private ISawmill? _log;
    private Subscriptions? _subs;

    protected ISawmill Log => _log ??= _logManager.GetSawmill(SawmillName);

    protected virtual string SawmillName
    {
        get
        {
            var name = GetType().Name;
            return "system." + (name.EndsWith("System") ? name[..^"System".Length] : name).ToLowerInvariant();
        }
    }

    protected internal List<Type> UpdatesBefore { get; } = new();
    protected internal List<Type> UpdatesAfter { get; } = new();
    public bool UpdatesOutsidePrediction { get; set; }

    private EntityEventBus Bus => ((EntityManager) EntityManager).Bus;

    public virtual void Initialize() { }
    public virtual void Update(float frameTime) { }
    public virtual void Shutdown() => Bus.UnsubscribeAll(GetType());

    #region Subscriptions

    protected void SubscribeLocalEvent<T>(EntityEventHandler<T> handler, Type[]? before = null, Type[]? after = null) where T : notnull
        => Bus.SubscribeBroadcast(GetType(), (EntityUid _, IComponent? _, ref T ev) => handler(ev), before, after);

    protected void SubscribeLocalEvent<T>(EntityEventRefHandler<T> handler, Type[]? before = null, Type[]? after = null) where T : notnull
        => Bus.SubscribeBroadcast(GetType(), (EntityUid _, IComponent? _, ref T ev) => handler(ref ev), before, after);

    protected void SubscribeLocalEvent<TComp, TEvent>(ComponentEventHandler<TComp, TEvent> handler, Type[]? before = null, Type[]? after = null)
        where TComp : IComponent where TEvent : notnull
        => Bus.SubscribeDirected(GetType(), typeof(TComp), (EntityUid uid, IComponent? comp, ref TEvent ev) => handler(uid, (TComp) comp!, ev), before, after, handler.Method);

    protected void SubscribeLocalEvent<TComp, TEvent>(ComponentEventRefHandler<TComp, TEvent> handler, Type[]? before = null, Type[]? after = null)
        where TComp : IComponent where TEvent : notnull
        => Bus.SubscribeDirected(GetType(), typeof(TComp), (EntityUid uid, IComponent? comp, ref TEvent ev) => handler(uid, (TComp) comp!, ref ev), before, after, handler.Method);

    protected void SubscribeLocalEvent<TComp, TEvent>(EntityEventRefHandler<TComp, TEvent> handler, Type[]? before = null, Type[]? after = null)
        where TComp : IComponent where TEvent : notnull
        => Bus.SubscribeDirected(GetType(), typeof(TComp), (EntityUid uid, IComponent? comp, ref TEvent ev) => handler(new Entity<TComp>(uid, (TComp) comp!), ref ev), before, after, handler.Method);

    /// <summary>
    /// before and after are ignored here, so network handlers run in the order they were
    /// subscribed. The engine orders network subscriptions by them as it does local ones.
    /// </summary>
    protected void SubscribeNetworkEvent<T>(EntityEventHandler<T> handler, Type[]? before = null, Type[]? after = null) where T : notnull
        => Bus.SubscribeNetwork(typeof(T), (msg, _) => handler((T) msg));

    protected void SubscribeNetworkEvent<T>(EntitySessionEventHandler<T> handler, Type[]? before = null, Type[]? after = null) where T : notnull
        => Bus.SubscribeNetwork(typeof(T), (msg, args) => handler((T) msg, args));

    /// <summary>Subscribes the methods marked with the subscription attributes; derived systems add their own after base.</summary>
    public virtual void AutoSubscriptions()
    {
        for (var type = GetType(); type != null && type != typeof(EntitySystem); type = type.BaseType)
        {
            foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var local = method.GetCustomAttribute<SubscribeLocalEventAttribute>();
                var network = method.IsDefined(typeof(SubscribeNetworkEventAttribute));
                var either = method.IsDefined(typeof(EventSubscriptionAttribute));
                if (local == null && !network && !either)
                    continue;
                var parameters = method.GetParameters();
                if (network || either && parameters.Length == 2 && parameters[1].ParameterType == typeof(EntitySessionEventArgs))
                    SubscribeNetworkMethod(method, parameters);
                else
                    SubscribeLocalMethod(method, parameters, local?.Before, local?.After);
            }
        }
    }

    private void SubscribeNetworkMethod(MethodInfo method, ParameterInfo[] parameters)
    {
        var evType = parameters[0].ParameterType;
        Bus.SubscribeNetwork(evType, (msg, args) => Invoke(method, parameters.Length == 2 ? [msg, args] : [msg]));
    }

    private void SubscribeLocalMethod(MethodInfo method, ParameterInfo[] parameters, Type[]? before, Type[]? after)
    {
        var last = parameters[^1].ParameterType;
        var evType = last.IsByRef ? last.GetElementType()! : last;
        Type? compType = null;
        Func<EntityUid, IComponent?, object?[]>? prefix = null;
        if (parameters.Length == 2 && parameters[0].ParameterType.IsGenericType &&
            parameters[0].ParameterType.GetGenericTypeDefinition() == typeof(Entity<>))
        {
            var entType = parameters[0].ParameterType;
            compType = entType.GetGenericArguments()[0];
            prefix = (uid, comp) => [Activator.CreateInstance(entType, uid, comp)];
        }
        else if (parameters.Length == 3)
        {
            compType = parameters[1].ParameterType;
            prefix = (uid, comp) => [uid, comp];
        }

        var generic = typeof(EntitySystem).GetMethod(nameof(SubscribeReflected), BindingFlags.NonPublic | BindingFlags.Instance)!
            .MakeGenericMethod(evType);
        generic.Invoke(this, [method, compType, prefix, before, after]);
    }

    private void SubscribeReflected<TEvent>(MethodInfo method, Type? compType, Func<EntityUid, IComponent?, object?[]>? prefix, Type[]? before, Type[]? after)
    {
        EntityEventBus.RefInvoker<TEvent> invoker = (EntityUid uid, IComponent? comp, ref TEvent ev) =>
        {
            object?[] args = prefix == null ? [ev] : [..prefix(uid, comp), ev];
            Invoke(method, args);
            ev = (TEvent) args[^1]!;
        };

        if (compType == null)
            Bus.SubscribeBroadcast(GetType(), invoker, before, after);
        else
            Bus.SubscribeDirected(GetType(), compType, invoker, before, after, method);
    }

    private void Invoke(MethodInfo method, object?[] args)
    {
        try
        {
            method.Invoke(this, args);
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    protected Subscriptions Subs => _subs ??= new Subscriptions(this);

    /// <summary>Helpers that subscribe on behalf of the system.</summary>
    public sealed partial class Subscriptions(EntitySystem system)
    {
        public EntitySystem System { get; } = system;

        /// <summary>
        /// This handler is never removed. The engine's Subs.CVar also unsubscribes it when the
        /// system shuts down.
        /// </summary>
        public void CVar<T>(Robust.Shared.Configuration.IConfigurationManager cfg, Robust.Shared.Configuration.CVarDef<T> cvar, Action<T> onChanged, bool invokeImmediately = false) where T : notnull
            => cfg.OnValueChanged(cvar, onChanged, invokeImmediately);
    }

    #endregion

    #region Events

    protected void RaiseLocalEvent<T>(T message) where T : notnull => EntityManager.RaiseLocalEvent(message);
    protected void RaiseLocalEvent<T>(ref T message) => EntityManager.RaiseLocalEvent(ref message);
    protected void RaiseLocalEvent<T>(EntityUid uid, T args, bool broadcast = false) where T : notnull => EntityManager.RaiseLocalEvent(uid, args, broadcast);
    protected void RaiseLocalEvent<T>(EntityUid uid, ref T args, bool broadcast = false) => EntityManager.RaiseLocalEvent(uid, ref args, broadcast);
    protected void RaiseLocalEvent(EntityUid uid, object args, bool broadcast = false) => EntityManager.RaiseLocalEvent(uid, args, broadcast);

    protected void RaiseNetworkEvent(EntityEventArgs message) => _outbox.Send(message, null);
    protected void RaiseNetworkEvent(EntityEventArgs message, ICommonSession session) => _outbox.Send(message, [session]);
    protected void RaiseNetworkEvent(EntityEventArgs message, Filter filter) => _outbox.Send(message, filter.Recipients);
    protected void RaiseNetworkEvent(EntityEventArgs message, Robust.Shared.Network.INetChannel channel)
        => _outbox.Send(message, Filter.Broadcast().Recipients.Where(s => s.UserId == channel.UserId).ToArray());
    protected void RaiseNetworkEvent(EntityEventArgs message, EntityUid recipient)
    {
        if (TryComp<ActorComponentBase>(recipient, out var actor))
            _outbox.Send(message, [actor.PlayerSession]);
    }

    #endregion

    #region Entities

    protected bool Resolve<T>(EntityUid uid, [NotNullWhen(true)] ref T? component, bool logMissing = true) where T : IComponent
    {
        if (component != null)
            return true;
        if (EntityManager.TryGetComponent(uid, out component))
            return true;
        if (logMissing)
            Log.Error($"Can't resolve \"{typeof(T)}\" on entity {ToPrettyString(uid)}!");
        return false;
    }

    protected bool Resolve<T1, T2>(EntityUid uid, [NotNullWhen(true)] ref T1? comp1, [NotNullWhen(true)] ref T2? comp2, bool logMissing = true)
        where T1 : IComponent where T2 : IComponent
        => Resolve(uid, ref comp1, logMissing) & Resolve(uid, ref comp2, logMissing);

    protected bool TryComp<T>([NotNullWhen(true)] EntityUid? uid, [NotNullWhen(true)] out T? comp) where T : IComponent
        => EntityManager.TryGetComponent(uid, out comp);

    protected bool TryComp([NotNullWhen(true)] EntityUid? uid, Type type, [NotNullWhen(true)] out IComponent? comp)
        => EntityManager.TryGetComponent(uid, type, out comp);

    protected T Comp<T>(EntityUid uid) where T : IComponent => EntityManager.GetComponent<T>(uid);
    protected T? CompOrNull<T>(EntityUid? uid) where T : class, IComponent => EntityManager.TryGetComponent<T>(uid, out var c) ? c : null;
    protected bool HasComp<T>([NotNullWhen(true)] EntityUid? uid) where T : IComponent => EntityManager.HasComponent<T>(uid);
    protected bool HasComp([NotNullWhen(true)] EntityUid? uid, Type type) => EntityManager.HasComponent(uid, type);
    protected T AddComp<T>(EntityUid uid) where T : IComponent, new() => EntityManager.AddComponent<T>(uid);
    protected void AddComp<T>(EntityUid uid, T component, bool overwrite = false) where T : IComponent => EntityManager.AddComponent(uid, component, overwrite);
    protected T EnsureComp<T>(EntityUid uid) where T : IComponent, new() => EntityManager.EnsureComponent<T>(uid);
    protected bool EnsureComp<T>(EntityUid uid, out T comp) where T : IComponent, new() => EntityManager.EnsureComponent(uid, out comp);
    protected bool RemComp<T>(EntityUid uid) where T : IComponent => EntityManager.RemoveComponent<T>(uid);
    protected bool RemComp(EntityUid uid, IComponent component) => EntityManager.RemoveComponent(uid, component);
    protected bool RemCompDeferred<T>(EntityUid uid) where T : IComponent => EntityManager.RemoveComponentDeferred<T>(uid);
    protected bool RemCompDeferred(EntityUid uid, IComponent component) => EntityManager.RemoveComponentDeferred(uid, component);
    protected IComponentFactory Factory => EntityManager.ComponentFactory;
    protected EntityQuery<T> GetEntityQuery<T>() where T : IComponent => EntityManager.GetEntityQuery<T>();
    protected EntityQueryEnumerator<T> EntityQueryEnumerator<T>() where T : IComponent => EntityManager.EntityQueryEnumerator<T>();
    protected EntityQueryEnumerator<T1, T2> EntityQueryEnumerator<T1, T2>() where T1 : IComponent where T2 : IComponent => EntityManager.EntityQueryEnumerator<T1, T2>();
    protected EntityQueryEnumerator<T1, T2, T3> EntityQueryEnumerator<T1, T2, T3>() where T1 : IComponent where T2 : IComponent where T3 : IComponent => EntityManager.EntityQueryEnumerator<T1, T2, T3>();
    protected EntityQueryEnumerator<T1, T2, T3, T4> EntityQueryEnumerator<T1, T2, T3, T4>() where T1 : IComponent where T2 : IComponent where T3 : IComponent where T4 : IComponent
        => new((EntityManager) EntityManager, ((EntityManager) EntityManager).EntitiesWith(typeof(T1), typeof(T2), typeof(T3), typeof(T4)));
    protected AllEntityQueryEnumerator<T> AllEntityQuery<T>() where T : IComponent => EntityManager.AllEntityQueryEnumerator<T>();
    protected IEnumerable<T> EntityQuery<T>(bool includePaused = false) where T : IComponent => EntityManager.EntityQuery<T>(includePaused);

    protected void Dirty(EntityUid uid, IComponent component, MetaDataComponent? meta = null) => EntityManager.Dirty(uid, component, meta);
    protected void Dirty<T>(Entity<T> ent, MetaDataComponent? meta = null) where T : IComponent? => EntityManager.Dirty(ent.Owner, ent.Comp!, meta);
    protected void DirtyField(EntityUid uid, IComponent comp, string fieldName, MetaDataComponent? meta = null) => EntityManager.DirtyField(uid, comp, fieldName, meta);
    protected void DirtyField<T>(Entity<T?> ent, string fieldName, MetaDataComponent? meta = null) where T : IComponent
    {
        if (ent.Comp != null)
            EntityManager.DirtyField(ent.Owner, ent.Comp, fieldName, meta);
    }
    /// <summary>
    /// The field names are ignored and the whole component is dirtied, unlike the engine, which
    /// records each named field.
    /// </summary>
    protected void DirtyFields(EntityUid uid, IComponent comp, MetaDataComponent? meta, params string[] fields) => EntityManager.Dirty(uid, comp, meta);

    protected EntityUid Spawn(string? prototype = null) => EntityManager.Spawn(prototype);
    protected EntityUid Spawn(string? prototype, EntityCoordinates coordinates) => EntityManager.SpawnEntity(prototype, coordinates);
    protected EntityUid Spawn(string? prototype, MapCoordinates coordinates) => EntityManager.SpawnEntity(prototype, coordinates);
    protected EntityUid SpawnAtPosition(string? prototype, EntityCoordinates coordinates) => EntityManager.SpawnEntity(prototype, coordinates);
    protected bool HasComp<T>(EntityUid uid) where T : IComponent => EntityManager.HasComponent<T>(uid);

    /// <summary>Spawned on the coordinates' parent, turned to the rotation.</summary>
    protected EntityUid SpawnAttachedTo(string? prototype, EntityCoordinates coordinates, Robust.Shared.Maths.Angle rotation = default)
    {
        var uid = EntityManager.SpawnEntity(prototype, coordinates);
        Transform(uid).LocalRotation = rotation;
        return uid;
    }

    /// <summary>Gives the target a copy of the component.</summary>
    protected T CopyComp<T>(EntityUid source, EntityUid target, T sourceComponent) where T : IComponent
    {
        var copy = IoCManager.Resolve<Robust.Shared.Serialization.Manager.ISerializationManager>().CreateCopy(sourceComponent);
        EntityManager.AddComponent(target, copy, overwrite: true);
        return copy;
    }
    protected void Del(EntityUid? uid) => EntityManager.DeleteEntity(uid);
    protected void QueueDel(EntityUid? uid) => EntityManager.QueueDeleteEntity(uid);
    protected bool PredictedQueueDel(EntityUid? uid) { EntityManager.QueueDeleteEntity(uid); return true; }
    protected EntityUid PredictedSpawnAttachedTo(string? prototype, EntityCoordinates coordinates) => EntityManager.SpawnEntity(prototype, coordinates);

    /// <summary>Spawns the entity into the owner's container; if it does not go in, it is deleted.</summary>
    protected bool PredictedTrySpawnInContainer(string? prototype, EntityUid containerUid, string containerId, [NotNullWhen(true)] out EntityUid? uid)
    {
        uid = null;
        var containers = EntityManager.System<Robust.Shared.Containers.SharedContainerSystem>();
        if (!containers.TryGetContainer(containerUid, containerId, out var container))
            return false;
        var spawned = EntityManager.SpawnEntity(prototype, Transform(containerUid).Coordinates);
        if (!containers.Insert(spawned, container))
        {
            Del(spawned);
            return false;
        }

        uid = spawned;
        return true;
    }
    protected bool Exists([NotNullWhen(true)] EntityUid? uid) => EntityManager.EntityExists(uid);
    protected bool Deleted([NotNullWhen(false)] EntityUid? uid) => EntityManager.Deleted(uid);

    protected bool TerminatingOrDeleted([NotNullWhen(false)] EntityUid? uid)
        => !Exists(uid) || MetaData(uid.Value).EntityLifeStage >= EntityLifeStage.Terminating;

    protected bool Terminating(EntityUid uid) => Exists(uid) && MetaData(uid).EntityLifeStage == EntityLifeStage.Terminating;

    protected MetaDataComponent MetaData(EntityUid uid) => EntityManager.MetaQuery(uid);
    protected TransformComponent Transform(EntityUid uid) => EntityManager.GetComponent<TransformComponent>(uid);
    protected string Name(EntityUid uid, MetaDataComponent? meta = null) => (meta ?? MetaData(uid)).EntityName;
    protected string Description(EntityUid uid, MetaDataComponent? meta = null) => (meta ?? MetaData(uid)).EntityDescription;
    protected EntityPrototype? Prototype(EntityUid uid) => MetaData(uid).EntityPrototype;
    protected bool Paused(EntityUid uid) => MetaData(uid).EntityPaused;
    protected string ToPrettyString(EntityUid? uid) => EntityManager.ToPrettyString(uid);

    protected NetEntity GetNetEntity(EntityUid uid) => EntityManager.GetNetEntity(uid);
    protected NetEntity? GetNetEntity(EntityUid? uid) => EntityManager.GetNetEntity(uid);
    protected EntityUid GetEntity(NetEntity net) => EntityManager.GetEntity(net);
    protected EntityUid? GetEntity(NetEntity? net) => EntityManager.GetEntity(net);
    protected bool TryGetEntity(NetEntity? net, [NotNullWhen(true)] out EntityUid? uid) => EntityManager.TryGetEntity(net, out uid);
    protected List<NetEntity> GetNetEntityList(IEnumerable<EntityUid> uids) => EntityManager.GetNetEntityList(uids);
    protected List<EntityUid> GetEntityList(IEnumerable<NetEntity> nets) => EntityManager.GetEntityList(nets);
    protected NetCoordinates GetNetCoordinates(EntityCoordinates coordinates) => new(GetNetEntity(coordinates.EntityId), coordinates.Position);
    protected EntityCoordinates GetCoordinates(NetCoordinates coordinates) => new(GetEntity(coordinates.NetEntity), coordinates.Position);

    #endregion
}

/// <summary>What the engine knows of a player's entity; the server's ActorComponent derives from it.</summary>
public abstract partial class ActorComponentBase : Component
{
    public ICommonSession PlayerSession { get; set; } = default!;
}

/// <summary>Network events out: kept per session where a caller can read them back.</summary>
public interface INetworkOutbox
{
    void Send(object message, IEnumerable<ICommonSession>? recipients);
    IReadOnlyList<object> Sent(ICommonSession session);
}
