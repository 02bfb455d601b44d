// Stand-in for the engine's component registry: Robust.Shared.GameObjects.
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace Robust.Shared.GameObjects;

public sealed record ComponentRegistration(string Name, Type Type);

public sealed class UnknownComponentException(string name) : Exception($"Unknown component: {name}");

public interface IComponentFactory
{
    IEnumerable<ComponentRegistration> AllRegistrations { get; }
    void RegisterTypes(Assembly assembly);
    ComponentRegistration GetRegistration(string name);
    ComponentRegistration GetRegistration(Type type);
    string GetComponentName(Type type);
    IComponent GetComponent(string name);
}

public sealed class ComponentFactory : IComponentFactory
{
    private readonly Dictionary<string, ComponentRegistration> _byName = new();
    private readonly Dictionary<Type, ComponentRegistration> _byType = new();

    public IEnumerable<ComponentRegistration> AllRegistrations => _byName.Values;

    /// <summary>Registers each [RegisterComponent] class under its name less "Component".</summary>
    public void RegisterTypes(Assembly assembly)
    {
        foreach (var type in assembly.GetTypes().Where(t => t.IsDefined(typeof(RegisterComponentAttribute), false)))
        {
            var name = type.GetCustomAttribute<ComponentProtoNameAttribute>()?.PrototypeName
                       ?? (type.Name.EndsWith("Component") ? type.Name[..^"Component".Length] : type.Name);
            if (_byName.TryGetValue(name, out var existing) && existing.Type != type)
                throw new InvalidOperationException($"Component name {name} is taken by {existing.Type} and {type}.");
            var reg = new ComponentRegistration(name, type);
            _byName[name] = reg;
            _byType[type] = reg;
        }
    }

    public ComponentRegistration GetRegistration(string name)
        => _byName.TryGetValue(name, out var reg) ? reg : throw new UnknownComponentException(name);

    public ComponentRegistration GetRegistration(Type type)
        => _byType.TryGetValue(type, out var reg) ? reg : throw new UnknownComponentException(type.Name);

    public string GetComponentName(Type type) => GetRegistration(type).Name;

    /// <summary>
    /// This uses Activator.CreateInstance, so the component needs a public parameterless
    /// constructor and gets no dependency fields filled in, unlike the engine, which builds
    /// components through its IoC type factory.
    /// </summary>
    public IComponent GetComponent(string name) => (IComponent) Activator.CreateInstance(GetRegistration(name).Type)!;
}
