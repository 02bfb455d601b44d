// Stand-in for the engine's IoC container: Robust.Shared.IoC.
using System.Reflection;

namespace Robust.Shared.IoC;

[AttributeUsage(AttributeTargets.Field)]
public sealed class DependencyAttribute : Attribute;

/// <summary>Marks a class whose dependencies a source generator injects; here reflection injects them all the same.</summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class HasDependenciesGeneratedAttribute : Attribute;

/// <summary>Marks a class (not a system) whose <see cref="DependencyAttribute"/> fields are injected.</summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class HasDependenciesAttribute : Attribute;

public interface IPostInjectInit
{
    void PostInject();
}

public sealed class UnregisteredTypeException(Type type) : Exception($"{type} is not registered in IoC.");

/// <summary>One container of services; the engine keeps one per running server.</summary>
public sealed class DependencyCollection
{
    private readonly Dictionary<Type, Type> _registered = new();
    private readonly Dictionary<Type, object> _services = new();

    /// <summary>Resolves what the container does not hold, e.g. entity systems for their dependencies.</summary>
    public Func<Type, object?>? Fallback;

    public void Register(Type iface, Type impl, bool overwrite = false)
    {
        if (!overwrite && _registered.ContainsKey(iface))
            throw new InvalidOperationException($"{iface} is already registered.");
        _registered[iface] = impl;
        _services.Remove(iface);
    }

    public void RegisterInstance(Type iface, object instance)
    {
        _registered[iface] = instance.GetType();
        _services[iface] = instance;
    }

    public void BuildGraph()
    {
        var built = new List<object>();
        var byImpl = _services.Values.ToDictionary(s => s.GetType());
        foreach (var (iface, impl) in _registered)
        {
            if (_services.ContainsKey(iface))
                continue;
            if (!byImpl.TryGetValue(impl, out var obj))
            {
                obj = Activator.CreateInstance(impl, true)!;
                byImpl[impl] = obj;
                built.Add(obj);
            }
            _services[iface] = obj;
        }

        foreach (var obj in built)
            Inject(obj, false);
        foreach (var obj in built)
            (obj as IPostInjectInit)?.PostInject();
    }

    public bool TryResolveType(Type type, out object? service)
    {
        if (_services.TryGetValue(type, out service))
            return true;
        service = Fallback?.Invoke(type);
        return service != null;
    }

    public object ResolveType(Type type)
    {
        return TryResolveType(type, out var service) ? service! : throw new UnregisteredTypeException(type);
    }

    public T Resolve<T>() => (T) ResolveType(typeof(T));

    public void Inject(object obj, bool postInject = true)
    {
        for (var type = obj.GetType(); type != null && type != typeof(object); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsDefined(typeof(DependencyAttribute)))
                    field.SetValue(obj, ResolveType(field.FieldType));
            }
        }

        if (postInject)
            (obj as IPostInjectInit)?.PostInject();
    }

    public IEnumerable<object> Services => _services.Values.Distinct();
}

public static class IoCManager
{
    /// <summary>
    /// One static container is shared by every thread, where the engine keeps one per thread.
    /// </summary>
    private static DependencyCollection? _instance;

    public static DependencyCollection Instance => _instance ?? throw new InvalidOperationException("IoC was not initialised.");

    /// <summary>Starts a fresh container; each boot of the server calls this once.</summary>
    public static DependencyCollection InitThread()
    {
        _instance = new DependencyCollection();
        return _instance;
    }

    public static void Clear() => _instance = null;

    public static void Register<TInterface, TImplementation>(bool overwrite = false) where TImplementation : class, TInterface
        => Instance.Register(typeof(TInterface), typeof(TImplementation), overwrite);

    public static void Register<T>(bool overwrite = false) where T : class
        => Instance.Register(typeof(T), typeof(T), overwrite);

    public static void RegisterInstance<T>(object instance) where T : class
        => Instance.RegisterInstance(typeof(T), instance);

    public static void BuildGraph() => Instance.BuildGraph();

    public static T Resolve<T>() => Instance.Resolve<T>();

    public static void Resolve<T>([System.Diagnostics.CodeAnalysis.NotNull] ref T? instance)
    {
        instance ??= Instance.Resolve<T>()!;
    }

    public static object ResolveType(Type type) => Instance.ResolveType(type);

    public static T InjectDependencies<T>(T obj) where T : notnull
    {
        Instance.Inject(obj);
        return obj;
    }
}
