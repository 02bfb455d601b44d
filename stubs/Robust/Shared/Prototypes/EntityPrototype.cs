// Stand-in for the engine's entity prototype: Robust.Shared.Prototypes.EntityPrototype and ComponentRegistry.
using System.Diagnostics.CodeAnalysis;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Attributes;
using YamlDotNet.RepresentationModel;

namespace Robust.Shared.Prototypes;

[Prototype("entity")]
public sealed class EntityPrototype : IPrototype, IInheritingPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;

    [DataField]
    public string Name { get; private set; } = "";

    [DataField]
    public string Description { get; private set; } = "";

    [ParentDataField]
    public string[]? Parents { get; private set; }

    [AbstractDataField]
    public bool Abstract { get; private set; }

    /// <summary>YAML: a sequence of mappings, each with <c>type: ComponentName</c>; parents' entries are merged in.</summary>
    [DataField]
    public ComponentRegistry Components { get; private set; } = new();

    public override string ToString() => $"EntityPrototype({ID})";

    /// <summary>Reads the prototype's entry for the component type, if it has one.</summary>
    public bool TryGetComponent<T>([NotNullWhen(true)] out T? component, IComponentFactory factory) where T : IComponent
    {
        component = default;
        if (!Components.TryGetValue(factory.GetComponentName(typeof(T)), out var entry))
            return false;
        component = (T) IoCManager.Resolve<ISerializationManager>().Read(typeof(T), entry.Mapping)!;
        return true;
    }

    /// <param name="Mapping">The component's YAML mapping (with its <c>type</c> key), merged with the parents'.</param>
    public sealed record ComponentRegistryEntry(YamlMappingNode Mapping)
    {
        /// <summary>The component that the YAML describes, read when first asked for.</summary>
        public GameObjects.IComponent Component => _component ??= (GameObjects.IComponent) IoC.IoCManager.Resolve<Serialization.Manager.ISerializationManager>()
            .Read(IoC.IoCManager.Resolve<GameObjects.IComponentFactory>().GetRegistration(((YamlScalarNode) Mapping.Children["type"]).Value!).Type, Mapping)!;

        private GameObjects.IComponent? _component;
    }
}

/// <summary>Component name (as written after <c>type:</c>) to its YAML.</summary>
public sealed class ComponentRegistry : Dictionary<string, EntityPrototype.ComponentRegistryEntry>
{
    public ComponentRegistry() { }

    public ComponentRegistry(IDictionary<string, EntityPrototype.ComponentRegistryEntry> entries) : base(entries) { }
}
