// Stand-in for the engine's system manager: Robust.Shared.GameObjects. Creates, injects, initialises and updates systems.
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Robust.Shared.IoC;

namespace Robust.Shared.GameObjects;

public interface IEntitySystemManager
{
    IReadOnlyList<IEntitySystem> AllSystems { get; }
    T GetEntitySystem<T>() where T : IEntitySystem;
    object GetEntitySystem(Type type);
    bool TryGetEntitySystem<T>([NotNullWhen(true)] out T? system) where T : IEntitySystem;
    bool TryGetEntitySystem(Type type, [NotNullWhen(true)] out object? system);
    void TickUpdate(float frameTime);
}

public sealed class EntitySystemManager : IEntitySystemManager
{
    private readonly Dictionary<Type, EntitySystem> _byType = new();
    private List<EntitySystem> _systems = new();

    public IReadOnlyList<IEntitySystem> AllSystems => _systems;

    /// <summary>
    /// Creates every concrete system of the assemblies; a system another one derives from is not created again,
    /// and each system also answers for its base systems.
    /// </summary>
    public void Initialize(IEnumerable<Assembly> assemblies, DependencyCollection dependencies)
    {
        var types = assemblies.SelectMany(a => a.GetTypes())
            .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && typeof(EntitySystem).IsAssignableFrom(t))
            .ToList();
        types.RemoveAll(t => types.Any(o => o != t && t.IsAssignableFrom(o)));

        foreach (var type in types.OrderBy(t => t.FullName))
        {
            var system = (EntitySystem) Activator.CreateInstance(type, true)!;
            _systems.Add(system);
            for (var t = type; t != null && t != typeof(EntitySystem); t = t.BaseType)
                _byType[t] = system;
        }

        // Systems answer for their types; an EntityQuery<T> dependency is the entity manager's query.
        var getQuery = typeof(IEntityManager).GetMethod(nameof(IEntityManager.GetEntityQuery))!;
        dependencies.Fallback = type => _byType.GetValueOrDefault(type) ??
            (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(EntityQuery<>)
                ? getQuery.MakeGenericMethod(type.GetGenericArguments()).Invoke(dependencies.Resolve<IEntityManager>(), null)
                : null);
        foreach (var system in _systems)
            dependencies.Inject(system);
        foreach (var system in _systems)
        {
            system.AutoSubscriptions();
            system.Initialize();
        }

        _systems = SortByUpdateOrder(_systems);
    }

    private List<EntitySystem> SortByUpdateOrder(List<EntitySystem> systems)
    {
        bool Before(EntitySystem a, EntitySystem b) =>
            a.UpdatesBefore.Any(t => t.IsInstanceOfType(b)) || b.UpdatesAfter.Any(t => t.IsInstanceOfType(a));

        var remaining = systems.ToList();
        var sorted = new List<EntitySystem>();
        while (remaining.Count > 0)
        {
            var next = remaining.FirstOrDefault(s => !remaining.Any(o => o != s && Before(o, s)))
                       ?? throw new InvalidOperationException("Update ordering cycle among systems.");
            sorted.Add(next);
            remaining.Remove(next);
        }

        return sorted;
    }

    public void Shutdown()
    {
        foreach (var system in Enumerable.Reverse(_systems))
            system.Shutdown();
    }

    public T GetEntitySystem<T>() where T : IEntitySystem => (T) GetEntitySystem(typeof(T));

    public object GetEntitySystem(Type type)
        => TryGetEntitySystem(type, out var system) ? system : throw new UnregisteredTypeException(type);

    public bool TryGetEntitySystem<T>([NotNullWhen(true)] out T? system) where T : IEntitySystem
    {
        var found = TryGetEntitySystem(typeof(T), out var obj);
        system = found ? (T) obj! : default;
        return found;
    }

    public bool TryGetEntitySystem(Type type, [NotNullWhen(true)] out object? system)
    {
        system = _byType.GetValueOrDefault(type);
        return system != null;
    }

    /// <summary>
    /// Every system's Update runs here each tick, in the sorted update order. The engine's
    /// TickUpdate also takes a no-predictions flag, and when that flag is set it skips systems that
    /// do not update outside prediction. The engine also leaves out systems that do not override
    /// Update.
    /// </summary>
    public void TickUpdate(float frameTime)
    {
        foreach (var system in _systems)
            system.Update(frameTime);
    }
}
