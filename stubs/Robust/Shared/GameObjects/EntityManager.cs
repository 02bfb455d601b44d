// Stand-in for the engine's entity manager: Robust.Shared.GameObjects. Holds entities and their components in memory.
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using Robust.Shared.IoC;
using Robust.Shared.Log;
using Robust.Shared.Map;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Timing;

namespace Robust.Shared.GameObjects;

public interface IEntityManager
{
    IEventBus EventBus { get; }
    IComponentFactory ComponentFactory { get; }
    IEntitySystemManager EntitySysManager { get; }
    IEnumerable<EntityUid> GetEntities();

    EntityUid CreateEntityUninitialized(string? prototypeName, EntityCoordinates coordinates);
    EntityUid CreateEntityUninitialized(string? prototypeName, MapCoordinates coordinates);
    void InitializeAndStartEntity(EntityUid uid, bool doMapInit = true);
    EntityUid SpawnEntity(string? protoName, EntityCoordinates coordinates);
    EntityUid SpawnEntity(string? protoName, MapCoordinates coordinates);
    EntityUid Spawn(string? protoName = null);
    void RunMapInit(EntityUid uid, MetaDataComponent? meta = null);

    bool EntityExists([NotNullWhen(true)] EntityUid? uid);
    bool Deleted([NotNullWhen(false)] EntityUid? uid);
    bool IsQueuedForDeletion(EntityUid uid);
    void DeleteEntity(EntityUid? uid);
    void QueueDeleteEntity(EntityUid? uid);
    void CullDeletionQueue();

    T AddComponent<T>(EntityUid uid) where T : IComponent, new();
    void AddComponent<T>(EntityUid uid, T component, bool overwrite = false) where T : IComponent;
    T EnsureComponent<T>(EntityUid uid) where T : IComponent, new();
    bool EnsureComponent<T>(EntityUid uid, out T component) where T : IComponent, new();
    bool RemoveComponent<T>(EntityUid uid) where T : IComponent;
    bool RemoveComponent(EntityUid uid, Type type);
    bool RemoveComponent(EntityUid uid, IComponent component);
    bool RemoveComponentDeferred<T>(EntityUid uid) where T : IComponent;
    bool RemoveComponentDeferred(EntityUid uid, IComponent component);
    void AddComponents(EntityUid target, ComponentRegistry registry, bool removeExisting = true);
    void AddComponents(EntityUid target, EntityPrototype prototype, bool removeExisting = true);

    /// <summary>Raised after an entity is initialized.</summary>
    event Action<Entity<MetaDataComponent>>? EntityInitialized;
    void RemoveComponents(EntityUid target, ComponentRegistry registry);
    bool HasComponent<T>([NotNullWhen(true)] EntityUid? uid) where T : IComponent;
    bool HasComponent([NotNullWhen(true)] EntityUid? uid, Type type);
    T GetComponent<T>(EntityUid uid) where T : IComponent;
    IComponent GetComponent(EntityUid uid, Type type);
    bool TryGetComponent<T>([NotNullWhen(true)] EntityUid? uid, [NotNullWhen(true)] out T? component) where T : IComponent;
    bool TryGetComponent([NotNullWhen(true)] EntityUid? uid, Type type, [NotNullWhen(true)] out IComponent? component);
    IEnumerable<IComponent> GetComponents(EntityUid uid);
    IEnumerable<(EntityUid Uid, IComponent Component)> GetAllComponents(Type type, bool includePaused = false);
    EntityQuery<T> GetEntityQuery<T>() where T : IComponent;
    IEnumerable<T> EntityQuery<T>(bool includePaused = false) where T : IComponent;
    IEnumerable<(T1, T2)> EntityQuery<T1, T2>(bool includePaused = false) where T1 : IComponent where T2 : IComponent;
    EntityQueryEnumerator<T> EntityQueryEnumerator<T>() where T : IComponent;
    EntityQueryEnumerator<T1, T2> EntityQueryEnumerator<T1, T2>() where T1 : IComponent where T2 : IComponent;
    EntityQueryEnumerator<T1, T2, T3> EntityQueryEnumerator<T1, T2, T3>() where T1 : IComponent where T2 : IComponent where T3 : IComponent;
    AllEntityQueryEnumerator<T> AllEntityQueryEnumerator<T>() where T : IComponent;

    void Dirty(EntityUid uid, IComponent component, MetaDataComponent? meta = null);
    void DirtyField(EntityUid uid, IComponent component, string fieldName, MetaDataComponent? meta = null);

    NetEntity GetNetEntity(EntityUid uid, MetaDataComponent? meta = null);
    NetEntity? GetNetEntity(EntityUid? uid, MetaDataComponent? meta = null);
    EntityUid GetEntity(NetEntity netEntity);
    EntityUid? GetEntity(NetEntity? netEntity);
    bool TryGetEntity(NetEntity? netEntity, [NotNullWhen(true)] out EntityUid? uid);
    List<NetEntity> GetNetEntityList(IEnumerable<EntityUid> uids);
    List<EntityUid> GetEntityList(IEnumerable<NetEntity> netEntities);

    MetaDataComponent MetaQuery(EntityUid uid);
    string ToPrettyString(EntityUid? uid);

    void RaiseLocalEvent<T>(EntityUid uid, T args, bool broadcast = false) where T : notnull;
    void RaiseLocalEvent<T>(EntityUid uid, ref T args, bool broadcast = false);
    void RaiseLocalEvent(EntityUid uid, object args, bool broadcast = false);
    void RaiseLocalEvent<T>(T args) where T : notnull;
    void RaiseLocalEvent<T>(ref T args);
    T System<T>() where T : IEntitySystem;
    bool TrySystem<T>([NotNullWhen(true)] out T? system) where T : IEntitySystem;
}

public sealed class EntityManager : IEntityManager
{
    [Dependency] private readonly IComponentFactory _factory = default!;
    [Dependency] private readonly IEntitySystemManager _systems = default!;
    [Dependency] private readonly IPrototypeManager _prototypes = default!;
    [Dependency] private readonly ISerializationManager _serialization = default!;
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly ILogManager _logManager = default!;

    private readonly Dictionary<EntityUid, Dictionary<Type, IComponent>> _entities = new();
    private readonly Dictionary<Type, Dictionary<EntityUid, IComponent>> _byType = new();
    private readonly List<EntityUid> _deleteQueue = new();
    private readonly List<(EntityUid, IComponent)> _removeQueue = new();
    private int _nextUid = 1;
    private EntityEventBus? _bus;

    public EntityEventBus Bus => _bus ??= CreateBus();
    public IEventBus EventBus => Bus;
    public IComponentFactory ComponentFactory => _factory;
    public IEntitySystemManager EntitySysManager => _systems;
    public IEnumerable<EntityUid> GetEntities() => _entities.Keys.ToArray();

    /// <summary>Prototype loads after the start reach the systems as a broadcast event.</summary>
    private EntityEventBus CreateBus()
    {
        var bus = new EntityEventBus(this);
        _prototypes.PrototypesReloaded += bus.RaiseEvent;
        return bus;
    }

    #region Creation

    private EntityUid Allocate(string? prototypeName)
    {
        var uid = new EntityUid(_nextUid++);
        _entities[uid] = new Dictionary<Type, IComponent>();
        // The NetEntity reuses the uid's number, so GetEntity maps straight back to the uid. The
        // engine numbers NetEntity and EntityUid separately, and a client's local uids differ from
        // the server's.
        var meta = new MetaDataComponent { NetEntity = new NetEntity(uid.Id) };
        AddComponentInternal(uid, meta);
        AddComponentInternal(uid, new TransformComponent());

        if (prototypeName != null)
        {
            var proto = _prototypes.Index<EntityPrototype>(prototypeName);
            meta.EntityPrototype = proto;
            meta.EntityName = proto.Name;
            meta.EntityDescription = proto.Description;
            foreach (var (name, entry) in proto.Components)
            {
                var reg = _factory.GetRegistration(name);
                var comp = (IComponent) _serialization.Read(reg.Type, entry.Mapping)!;
                if (comp is TransformComponent read)
                    GetComponent<TransformComponent>(uid).Anchored = read.Anchored;
                else
                    AddComponent(uid, comp, overwrite: true);
            }
        }

        return uid;
    }

    public EntityUid CreateEntityUninitialized(string? prototypeName, EntityCoordinates coordinates)
    {
        var uid = Allocate(prototypeName);
        System<SharedTransformSystem>().SetCoordinates(uid, coordinates);
        return uid;
    }

    public EntityUid CreateEntityUninitialized(string? prototypeName, MapCoordinates coordinates)
    {
        var uid = Allocate(prototypeName);
        var maps = System<SharedMapSystem>();
        if (coordinates.MapId != MapId.Nullspace && maps.TryGetMap(coordinates.MapId, out var mapUid))
            System<SharedTransformSystem>().SetCoordinates(uid, new EntityCoordinates(mapUid.Value, coordinates.Position));
        return uid;
    }

    public void InitializeAndStartEntity(EntityUid uid, bool doMapInit = true)
    {
        var meta = MetaQuery(uid);
        if (GetComponent<TransformComponent>(uid) is { Anchored: true } xform)
            System<SharedTransformSystem>().AnchorEntity(uid, xform);
        meta.EntityLifeStage = EntityLifeStage.Initializing;
        foreach (var comp in _entities[uid].Values.ToArray())
            InitComponent(uid, comp);
        meta.EntityLifeStage = EntityLifeStage.Initialized;
        EntityInitialized?.Invoke((uid, meta));
        foreach (var comp in _entities[uid].Values.ToArray())
            StartComponent(uid, comp);

        if (doMapInit && System<SharedMapSystem>().IsInitialized(GetComponent<TransformComponent>(uid).MapID))
            RunMapInit(uid, meta);
    }

    public void RunMapInit(EntityUid uid, MetaDataComponent? meta = null)
    {
        meta ??= MetaQuery(uid);
        if (meta.EntityLifeStage != EntityLifeStage.Initialized)
            return;
        meta.EntityLifeStage = EntityLifeStage.MapInitialized;
        var ev = new MapInitEvent();
        Bus.RaiseLocalEvent(uid, ref ev);
    }

    public EntityUid SpawnEntity(string? protoName, EntityCoordinates coordinates)
    {
        var uid = CreateEntityUninitialized(protoName, coordinates);
        InitializeAndStartEntity(uid);
        return uid;
    }

    public EntityUid SpawnEntity(string? protoName, MapCoordinates coordinates)
    {
        var uid = CreateEntityUninitialized(protoName, coordinates);
        InitializeAndStartEntity(uid);
        return uid;
    }

    public EntityUid Spawn(string? protoName = null) => SpawnEntity(protoName, MapCoordinates.Nullspace);

    #endregion

    #region Deletion

    public bool EntityExists([NotNullWhen(true)] EntityUid? uid) => uid is { } u && _entities.ContainsKey(u);

    public bool Deleted([NotNullWhen(false)] EntityUid? uid) => !EntityExists(uid);

    public bool IsQueuedForDeletion(EntityUid uid) => _deleteQueue.Contains(uid);

    public void DeleteEntity(EntityUid? uid)
    {
        if (!EntityExists(uid))
            return;
        var meta = MetaQuery(uid.Value);
        if (meta.EntityLifeStage >= EntityLifeStage.Terminating)
            return;

        meta.EntityLifeStage = EntityLifeStage.Terminating;
        var ev = new EntityTerminatingEvent((uid.Value, meta));
        Bus.RaiseLocalEvent(uid.Value, ref ev, true);

        var xform = GetComponent<TransformComponent>(uid.Value);
        foreach (var child in xform.Children.ToArray())
            DeleteEntity(child);
        System<SharedTransformSystem>().Detach(uid.Value, xform);

        // Every component shuts down before any is removed; the metadata goes last.
        var comps = _entities[uid.Value].Values.OrderBy(c => c is MetaDataComponent).ToArray();
        foreach (var comp in comps)
            ShutdownComponent(uid.Value, comp);
        foreach (var comp in comps)
            ShutdownAndRemove(uid.Value, comp);
        meta.EntityLifeStage = EntityLifeStage.Deleted;
        _entities.Remove(uid.Value);
    }

    public void QueueDeleteEntity(EntityUid? uid)
    {
        if (uid is { } u && !_deleteQueue.Contains(u))
            _deleteQueue.Add(u);
    }

    /// <summary>Runs at the end of every tick: queued deletions and deferred removals.</summary>
    public void CullDeletionQueue()
    {
        var removals = _removeQueue.ToArray();
        _removeQueue.Clear();
        foreach (var (uid, comp) in removals)
            RemoveComponent(uid, comp);

        var deletions = _deleteQueue.ToArray();
        _deleteQueue.Clear();
        foreach (var uid in deletions)
            DeleteEntity(uid);
    }

    #endregion

    #region Components

    private void AddComponentInternal(EntityUid uid, IComponent comp)
    {
        comp.Owner = uid;
        if (comp is Component c)
            c.CreationTick = _timing.CurTick;
        var type = comp.GetType();
        _entities[uid][type] = comp;
        if (!_byType.TryGetValue(type, out var byType))
            _byType[type] = byType = new Dictionary<EntityUid, IComponent>();
        byType[uid] = comp;

        RaiseStage<ComponentAdd>(uid, comp, ComponentLifeStage.Adding, ComponentLifeStage.Added);
    }

    /// <summary>Raises one lifecycle event on the component, with its stage set during and after it.</summary>
    private void RaiseStage<T>(EntityUid uid, IComponent comp, ComponentLifeStage during, ComponentLifeStage after) where T : new()
    {
        comp.LifeStage = during;
        var ev = new T();
        Bus.RaiseComponentEvent(uid, comp, ref ev);
        comp.LifeStage = after;
    }

    private void InitComponent(EntityUid uid, IComponent comp)
    {
        if (comp.LifeStage == ComponentLifeStage.Added)
            RaiseStage<ComponentInit>(uid, comp, ComponentLifeStage.Initializing, ComponentLifeStage.Initialized);
    }

    private void StartComponent(EntityUid uid, IComponent comp)
    {
        if (comp.LifeStage == ComponentLifeStage.Initialized)
            RaiseStage<ComponentStartup>(uid, comp, ComponentLifeStage.Starting, ComponentLifeStage.Running);
    }

    private void ShutdownComponent(EntityUid uid, IComponent comp)
    {
        if (comp.Running)
            RaiseStage<ComponentShutdown>(uid, comp, ComponentLifeStage.Stopping, ComponentLifeStage.Stopped);
    }

    private void ShutdownAndRemove(EntityUid uid, IComponent comp)
    {
        if (comp.LifeStage >= ComponentLifeStage.Removing)
            return;
        ShutdownComponent(uid, comp);
        RaiseStage<ComponentRemove>(uid, comp, ComponentLifeStage.Removing, ComponentLifeStage.Deleted);
        _entities[uid].Remove(comp.GetType());
        _byType[comp.GetType()].Remove(uid);
    }

    public T AddComponent<T>(EntityUid uid) where T : IComponent, new()
    {
        var comp = new T();
        AddComponent(uid, comp);
        return comp;
    }

    public void AddComponent<T>(EntityUid uid, T component, bool overwrite = false) where T : IComponent
    {
        if (!_entities.TryGetValue(uid, out var comps))
            throw new ArgumentException($"Entity {uid} does not exist.");
        if (comps.TryGetValue(component.GetType(), out var existing))
        {
            if (!overwrite)
                throw new InvalidOperationException($"Entity {uid} already has {component.GetType().Name}.");
            ShutdownAndRemove(uid, existing);
        }

        AddComponentInternal(uid, component);
        var stage = MetaQuery(uid).EntityLifeStage;
        if (stage >= EntityLifeStage.Initializing)
            InitComponent(uid, component);
        if (stage >= EntityLifeStage.Initialized)
            StartComponent(uid, component);
        if (stage == EntityLifeStage.MapInitialized)
        {
            var mapInit = new MapInitEvent();
            Bus.RaiseComponentEvent(uid, component, ref mapInit);
        }
    }

    public T EnsureComponent<T>(EntityUid uid) where T : IComponent, new()
    {
        return TryGetComponent<T>(uid, out var comp) ? comp : AddComponent<T>(uid);
    }

    public bool EnsureComponent<T>(EntityUid uid, out T component) where T : IComponent, new()
    {
        if (TryGetComponent(uid, out component!))
            return true;
        component = AddComponent<T>(uid);
        return false;
    }

    public bool RemoveComponent<T>(EntityUid uid) where T : IComponent => RemoveComponent(uid, typeof(T));

    public bool RemoveComponent(EntityUid uid, Type type)
    {
        return TryGetComponent(uid, type, out var comp) && RemoveComponent(uid, comp);
    }

    public bool RemoveComponent(EntityUid uid, IComponent component)
    {
        if (!_entities.TryGetValue(uid, out var comps) || !comps.ContainsValue(component) || component.LifeStage >= ComponentLifeStage.Removing)
            return false;
        ShutdownAndRemove(uid, component);
        return true;
    }

    public bool RemoveComponentDeferred<T>(EntityUid uid) where T : IComponent
        => TryGetComponent<T>(uid, out var comp) && RemoveComponentDeferred(uid, comp);

    public bool RemoveComponentDeferred(EntityUid uid, IComponent comp)
    {
        if (comp.Owner != uid || comp.LifeStage >= ComponentLifeStage.Removing)
            return false;
        ShutdownComponent(uid, comp);
        _removeQueue.Add((uid, comp));
        return true;
    }

    /// <summary>Adds each component of the registry, read from its YAML; an existing one is replaced, or kept when not removeExisting.</summary>
    public event Action<Entity<MetaDataComponent>>? EntityInitialized;

    /// <summary>The prototype's components, as from its registry.</summary>
    public void AddComponents(EntityUid target, EntityPrototype prototype, bool removeExisting = true)
        => AddComponents(target, prototype.Components, removeExisting);

    public void AddComponents(EntityUid target, ComponentRegistry registry, bool removeExisting = true)
    {
        foreach (var (name, entry) in registry)
        {
            var reg = _factory.GetRegistration(name);
            if (!removeExisting && HasComponent(target, reg.Type))
                continue;
            AddComponent(target, (IComponent) _serialization.Read(reg.Type, entry.Mapping)!, overwrite: true);
        }
    }

    public void RemoveComponents(EntityUid target, ComponentRegistry registry)
    {
        foreach (var name in registry.Keys)
            RemoveComponent(target, _factory.GetRegistration(name).Type);
    }

    public bool HasComponent<T>([NotNullWhen(true)] EntityUid? uid) where T : IComponent => TryGetComponent<T>(uid, out _);

    public bool HasComponent([NotNullWhen(true)] EntityUid? uid, Type type) => TryGetComponent(uid, type, out _);

    public T GetComponent<T>(EntityUid uid) where T : IComponent => (T) GetComponent(uid, typeof(T));

    public IComponent GetComponent(EntityUid uid, Type type)
    {
        return TryGetComponent(uid, type, out var comp)
            ? comp
            : throw new KeyNotFoundException($"Entity {ToPrettyString(uid)} has no {type.Name}.");
    }

    public bool TryGetComponent<T>([NotNullWhen(true)] EntityUid? uid, [NotNullWhen(true)] out T? component) where T : IComponent
    {
        if (TryGetComponent(uid, typeof(T), out var comp))
        {
            component = (T) comp;
            return true;
        }

        component = default;
        return false;
    }

    public bool TryGetComponent([NotNullWhen(true)] EntityUid? uid, Type type, [NotNullWhen(true)] out IComponent? component)
    {
        component = null;
        if (uid is not { } u || !_entities.TryGetValue(u, out var comps))
            return false;
        if (!comps.TryGetValue(type, out component))
        {
            // A base or interface type: the one component of the entity that is one.
            if (type.IsSealed)
                return false;
            component = comps.Values.FirstOrDefault(type.IsInstanceOfType);
        }

        if (component == null || component.LifeStage >= ComponentLifeStage.Removing)
        {
            component = null;
            return false;
        }

        return true;
    }

    public IEnumerable<IComponent> GetComponents(EntityUid uid) => _entities.TryGetValue(uid, out var comps) ? comps.Values.ToArray() : [];

    /// <summary>
    /// includePaused is ignored here, so paused entities are always listed. The engine's
    /// GetAllComponents leaves them out unless includePaused is true.
    /// </summary>
    public IEnumerable<(EntityUid Uid, IComponent Component)> GetAllComponents(Type type, bool includePaused = false) => AllOfType(type);

    internal IEnumerable<(EntityUid Uid, IComponent Comp)> AllOfType(Type type)
    {
        if (_byType.TryGetValue(type, out var exact) && (type.IsSealed || !type.IsAbstract))
        {
            foreach (var (uid, comp) in exact.ToArray())
                yield return (uid, comp);
            if (type.IsSealed)
                yield break;
        }

        foreach (var (other, dict) in _byType.ToArray())
        {
            if (other == type || !type.IsAssignableFrom(other))
                continue;
            foreach (var (uid, comp) in dict.ToArray())
                yield return (uid, comp);
        }
    }

    private bool IsPaused(EntityUid uid) => _entities.ContainsKey(uid) && MetaQuery(uid).EntityPaused;

    public EntityQuery<T> GetEntityQuery<T>() where T : IComponent => new(this);

    public IEnumerable<T> EntityQuery<T>(bool includePaused = false) where T : IComponent
    {
        foreach (var (uid, comp) in AllOfType(typeof(T)))
        {
            if (comp.LifeStage < ComponentLifeStage.Removing && (includePaused || !IsPaused(uid)))
                yield return (T) comp;
        }
    }

    public IEnumerable<(T1, T2)> EntityQuery<T1, T2>(bool includePaused = false) where T1 : IComponent where T2 : IComponent
    {
        foreach (var comp in EntityQuery<T1>(includePaused))
        {
            if (TryGetComponent<T2>(comp.Owner, out var comp2))
                yield return (comp, comp2);
        }
    }

    internal List<EntityUid> Matching(bool includePaused, params Type[] types)
    {
        var result = new List<EntityUid>();
        foreach (var (uid, comp) in AllOfType(types[0]))
        {
            if (comp.LifeStage >= ComponentLifeStage.Removing || !includePaused && IsPaused(uid))
                continue;
            if (types.Skip(1).All(t => HasComponent(uid, t)))
                result.Add(uid);
        }

        return result;
    }

    public EntityQueryEnumerator<T> EntityQueryEnumerator<T>() where T : IComponent => new(this, Matching(false, typeof(T)));

    public EntityQueryEnumerator<T1, T2> EntityQueryEnumerator<T1, T2>() where T1 : IComponent where T2 : IComponent
        => new(this, Matching(false, typeof(T1), typeof(T2)));

    public EntityQueryEnumerator<T1, T2, T3> EntityQueryEnumerator<T1, T2, T3>() where T1 : IComponent where T2 : IComponent where T3 : IComponent
        => new(this, Matching(false, typeof(T1), typeof(T2), typeof(T3)));

    public AllEntityQueryEnumerator<T> AllEntityQueryEnumerator<T>() where T : IComponent => new(this, Matching(true, typeof(T)));

    /// <summary>The unpaused entities with all the component types.</summary>
    public List<EntityUid> EntitiesWith(params Type[] types) => Matching(false, types);

    #endregion

    #region State and ids

    /// <summary>
    /// Only the component's LastModifiedTick is set, and only for Component subclasses. The
    /// engine's Dirty also marks the entity as modified in its metadata, so the change goes out in
    /// the next game state.
    /// </summary>
    public void Dirty(EntityUid uid, IComponent component, MetaDataComponent? meta = null)
    {
        if (component is Component c)
            c.LastModifiedTick = _timing.CurTick.Value;
    }

    /// <summary>
    /// fieldName is ignored and the whole component is dirtied. The engine records the named field
    /// for delta states on components that network by field.
    /// </summary>
    public void DirtyField(EntityUid uid, IComponent component, string fieldName, MetaDataComponent? meta = null)
        => Dirty(uid, component, meta);

    public NetEntity GetNetEntity(EntityUid uid, MetaDataComponent? meta = null)
        => EntityExists(uid) ? (meta ?? MetaQuery(uid)).NetEntity : NetEntity.Invalid;

    public NetEntity? GetNetEntity(EntityUid? uid, MetaDataComponent? meta = null) => uid is { } u ? GetNetEntity(u, meta) : null;

    public EntityUid GetEntity(NetEntity netEntity)
    {
        var uid = new EntityUid(netEntity.Id);
        return EntityExists(uid) ? uid : EntityUid.Invalid;
    }

    public EntityUid? GetEntity(NetEntity? netEntity) => netEntity is { } n ? GetEntity(n) : null;

    public bool TryGetEntity(NetEntity? netEntity, [NotNullWhen(true)] out EntityUid? uid)
    {
        uid = netEntity is { } n && GetEntity(n) is { Valid: true } e ? e : null;
        return uid != null;
    }

    public List<NetEntity> GetNetEntityList(IEnumerable<EntityUid> uids) => uids.Select(u => GetNetEntity(u)).ToList();

    public List<EntityUid> GetEntityList(IEnumerable<NetEntity> netEntities) => netEntities.Select(GetEntity).ToList();

    public MetaDataComponent MetaQuery(EntityUid uid) => (MetaDataComponent) _entities[uid][typeof(MetaDataComponent)];

    public string ToPrettyString(EntityUid? uid)
    {
        if (uid is not { } u)
            return "null";
        if (!_entities.ContainsKey(u))
            return $"{u} (deleted)";
        var meta = MetaQuery(u);
        return $"{meta.EntityName} ({u}/n{meta.NetEntity}{(meta.EntityPrototype is { } p ? ", " + p.ID : "")})";
    }

    #endregion

    #region Events and systems

    public void RaiseLocalEvent<T>(EntityUid uid, T args, bool broadcast = false) where T : notnull
    {
        if (args.GetType() != typeof(T))
        {
            Bus.RaiseLocalEvent(uid, args, broadcast);
            return;
        }

        Bus.RaiseLocalEvent(uid, ref args, broadcast);
    }

    public void RaiseLocalEvent<T>(EntityUid uid, ref T args, bool broadcast = false) => Bus.RaiseLocalEvent(uid, ref args, broadcast);

    public void RaiseLocalEvent(EntityUid uid, object args, bool broadcast = false) => Bus.RaiseLocalEvent(uid, args, broadcast);

    public void RaiseLocalEvent<T>(T args) where T : notnull
    {
        if (args.GetType() != typeof(T))
        {
            Bus.RaiseEvent(args);
            return;
        }

        Bus.RaiseEvent(ref args);
    }

    public void RaiseLocalEvent<T>(ref T args) => Bus.RaiseEvent(ref args);

    public T System<T>() where T : IEntitySystem => _systems.GetEntitySystem<T>();

    public bool TrySystem<T>([NotNullWhen(true)] out T? system) where T : IEntitySystem => _systems.TryGetEntitySystem(out system);

    public ISawmill GetSawmill(string name) => _logManager.GetSawmill(name);

    #endregion
}
