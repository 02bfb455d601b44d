// Stand-in for the engine's components and their attributes: Robust.Shared.GameObjects.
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
    public void Uncancel() => Cancelled = false;
}
