// Stand-in for the engine's containers: Robust.Shared.Containers. What is inside is parented to the owner.
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Map;

namespace Robust.Shared.Containers;

public abstract class BaseContainer
{
    public string ID { get; internal set; } = string.Empty;
    public EntityUid Owner { get; internal set; }
    public readonly List<EntityUid> ContainedEntities = new();
    protected virtual int Capacity => int.MaxValue;
    public bool CanInsert => ContainedEntities.Count < Capacity;
}

/// <summary>Holds at most one entity.</summary>
public sealed class ContainerSlot : BaseContainer
{
    protected override int Capacity => 1;
    public EntityUid? ContainedEntity => ContainedEntities.Count > 0 ? ContainedEntities[0] : null;
}

[RegisterComponent]
public sealed partial class ContainerManagerComponent : Component
{
    public readonly Dictionary<string, BaseContainer> Containers = new();
}

/// <summary>Raised on the container's owner after an entity went in.</summary>
public sealed class EntInsertedIntoContainerMessage(EntityUid entity, BaseContainer container) : EntityEventArgs
{
    public EntityUid Entity { get; } = entity;
    public BaseContainer Container { get; } = container;
}

public class SharedContainerSystem : EntitySystem
{
    [Dependency] private readonly SharedTransformSystem _transform = default!;

    public T EnsureContainer<T>(EntityUid uid, string id) where T : BaseContainer, new()
    {
        var manager = EnsureComp<ContainerManagerComponent>(uid);
        if (manager.Containers.TryGetValue(id, out var existing))
            return (T) existing;
        var container = new T { ID = id, Owner = uid };
        manager.Containers[id] = container;
        return container;
    }

    public bool Insert(EntityUid toInsert, BaseContainer container)
    {
        if (!Exists(toInsert) || toInsert == container.Owner || !container.CanInsert || container.ContainedEntities.Contains(toInsert))
            return false;
        _transform.SetCoordinates(toInsert, new EntityCoordinates(container.Owner, System.Numerics.Vector2.Zero));
        container.ContainedEntities.Add(toInsert);
        RaiseLocalEvent(container.Owner, new EntInsertedIntoContainerMessage(toInsert, container));
        return true;
    }

    /// <summary>Takes the entity out onto the owner's position.</summary>
    public bool Remove(EntityUid toRemove, BaseContainer container)
    {
        if (!container.ContainedEntities.Remove(toRemove))
            return false;
        _transform.SetCoordinates(toRemove, Transform(container.Owner).Coordinates);
        return true;
    }
}
