// Stand-in for the engine's components and their attributes: Robust.Shared.GameObjects.
using System.Collections.Immutable;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Timing;

namespace Robust.Shared.GameObjects;

public enum ComponentLifeStage : byte
{
    PreAdd = 0,
    Adding,
    Added,
    Initializing,
    Initialized,
    Starting,
    Running,
    Stopping,
    Stopped,
    Removing,
    Deleted,
}

public interface IComponent
{
    EntityUid Owner { get; set; }
    ComponentLifeStage LifeStage { get; set; }
    bool Initialized { get; }
    bool Running { get; }
    bool Deleted { get; }
    bool NetSyncEnabled { get; set; }
    bool SendOnlyToOwner { get; }
}

public abstract partial class Component : IComponent
{
    public EntityUid Owner { get; set; }
    public ComponentLifeStage LifeStage { get; set; } = ComponentLifeStage.PreAdd;
    public bool Initialized => LifeStage >= ComponentLifeStage.Initializing;
    public bool Running => LifeStage is >= ComponentLifeStage.Starting and <= ComponentLifeStage.Running;
    public bool Deleted => LifeStage >= ComponentLifeStage.Removing;
    public bool NetSyncEnabled { get; set; } = true;
    public virtual bool SendOnlyToOwner => false;

    /// <summary>Tick of the last change, set by Dirty.</summary>
    public uint LastModifiedTick { get; set; }

    /// <summary>Tick at which the component was added.</summary>
    public GameTick CreationTick { get; set; }

    protected Component() { }

    // The members generated serialization code calls on its base. The base holds no data fields of its own,
    // so copying, reading, writing and comparing it has nothing to do.
    protected Component(ISerializationGeneratedCopy _, Component source, ISerializationManager? serialization, SerializationHookContext hookCtx, ISerializationContext? context) { }
    protected Component(ISerializationGeneratedRead _, MappingDataNode node, ISerializationManager? serialization, SerializationHookContext hookCtx, ISerializationContext? context) { }
    public virtual Component Instantiate() => (Component) Activator.CreateInstance(GetType())!;
    public virtual void Copy(ref Component target, ISerializationManager? serialization, SerializationHookContext hookCtx, ISerializationContext? context = null) { }
    public virtual void Copy(ref object target, ISerializationManager? serialization, SerializationHookContext hookCtx, ISerializationContext? context = null) { }
    public virtual void ReadComp(ref Component target, MappingDataNode node, ISerializationManager? serialization, SerializationHookContext hookCtx, ISerializationContext? context) { }
    public static void Read(ref Component target, MappingDataNode node, ISerializationManager? serialization, SerializationHookContext hookCtx, ISerializationContext? context) { }
    public static void Write(Component obj, MappingDataNode mapping, ISerializationManager serialization, ISerializationContext? context, bool alwaysWrite, ImmutableDictionary<string, object> defaultValues) { }
    /// <summary>
    /// Only the runtime types are compared, so two components of one type always count as equal;
    /// the engine's generated comparison also compares their data fields.
    /// </summary>
    public static bool AreEqual(Component left, Component right, ISerializationManager serialization, ISerializationContext? context = null) => left.GetType() == right.GetType();
    public static void Validate(Dictionary<string, ValidationNode> nodes, MappingDataNode node, ISerializationManager serialization, ISerializationContext? context = null) { }
    public static void GetFieldDefinitions(Component instance, List<DataFieldDefinition> fields, string[]? fieldsParsed = null) { }
}

/// <summary>Discovered at start; registered under the class name less "Component".</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class RegisterComponentAttribute : Attribute;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
public sealed class ByRefEventAttribute : Attribute;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ComponentProtoNameAttribute(string prototypeName) : Attribute
{
    public string PrototypeName { get; } = prototypeName;
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class UnsavedComponentAttribute : Attribute;

[AttributeUsage(AttributeTargets.Class)]
public sealed class AutoGenerateComponentPauseAttribute : Attribute
{
    public bool Dirty;
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class AutoPausedFieldAttribute : Attribute;

public class ComponentEventArgs : EntityEventArgs;

public sealed class ComponentAdd : EntityEventArgs;

public sealed class ComponentInit : EntityEventArgs;

public sealed class ComponentStartup : EntityEventArgs;

public sealed class ComponentShutdown : EntityEventArgs;

public sealed class ComponentRemove : EntityEventArgs;

/// <summary>Raised on an entity when the map it stands on is initialised (or at once, when it already is).</summary>
public sealed class MapInitEvent : EntityEventArgs;

[ByRefEvent]
public readonly record struct EntityTerminatingEvent(Entity<MetaDataComponent> Entity);

public abstract class EntityEventArgs;

public abstract class HandledEntityEventArgs : EntityEventArgs
{
    public bool Handled { get; set; }
}

public abstract class CancellableEntityEventArgs : EntityEventArgs
{
    public bool Cancelled { get; private set; }
    public void Cancel() => Cancelled = true;
}
