// Stand-in for the engine's containers: Robust.Shared.Containers. An entity in a container is parented to the container's owner.
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Map;

namespace Robust.Shared.Containers;

public abstract class BaseContainer
{
    public string ID { get; internal set; } = "";
    public EntityUid Owner { get; internal set; }
    internal readonly List<EntityUid> Entities = new();

    public IReadOnlyList<EntityUid> ContainedEntities => Entities;
    public int Count => Entities.Count;
    public bool Contains(EntityUid uid) => Entities.Contains(uid);

    /// <summary>How many entities it can hold.</summary>
    protected virtual int Capacity => int.MaxValue;
    internal bool CanInsert => Entities.Count < Capacity;
}

/// <summary>Holds any number of entities.</summary>
public sealed class Container : BaseContainer;

/// <summary>Holds at most one entity.</summary>
public sealed class ContainerSlot : BaseContainer
{
    protected override int Capacity => 1;
    public EntityUid? ContainedEntity => Entities.Count > 0 ? Entities[0] : null;
}

[RegisterComponent]
public sealed partial class ContainerManagerComponent : Component
{
    public readonly Dictionary<string, BaseContainer> Containers = new();
}

public class SharedContainerSystem : EntitySystem
{
    [Dependency] private readonly SharedTransformSystem _xform = default!;

    public T EnsureContainer<T>(EntityUid uid, string id, ContainerManagerComponent? manager = null) where T : BaseContainer, new()
    {
        manager ??= EnsureComp<ContainerManagerComponent>(uid);
        if (manager.Containers.TryGetValue(id, out var existing))
            return existing as T ?? throw new InvalidOperationException($"Container {id} of {ToPrettyString(uid)} is a {existing.GetType().Name}");
        var container = new T { ID = id, Owner = uid };
        manager.Containers[id] = container;
        return container;
    }

    public bool TryGetContainer(EntityUid uid, string id, [NotNullWhen(true)] out BaseContainer? container, ContainerManagerComponent? manager = null)
    {
        container = null;
        return TryComp(uid, out manager) && manager.Containers.TryGetValue(id, out container);
    }

    /// <summary>The container holding the entity: one of its parent's.</summary>
    public bool TryGetContainingContainer(EntityUid uid, [NotNullWhen(true)] out BaseContainer? container)
    {
        container = null;
        if (_xform.GetParentUid(uid) is not { } parent || !TryComp(parent, out ContainerManagerComponent? manager))
            return false;
        container = manager.Containers.Values.FirstOrDefault(c => c.Contains(uid));
        return container != null;
    }

    public bool IsEntityInContainer(EntityUid uid) => TryGetContainingContainer(uid, out _);

    public bool Insert(Entity<TransformComponent?, MetaDataComponent?> toInsert, BaseContainer container, TransformComponent? containerXform = null, bool force = false)
        => Insert(toInsert.Owner, container, containerXform, force);

    /// <summary>
    /// No insert or remove attempt event is raised here, so nothing can veto the move, and force
    /// changes nothing, since Remove never reads it; in the engine, attempt events can cancel an
    /// insert or removal, and force skips those checks.
    /// </summary>
    public bool Insert(EntityUid toInsert, BaseContainer container, TransformComponent? containerXform = null, bool force = false)
    {
        if (container.Contains(toInsert) || !container.CanInsert || toInsert == container.Owner)
            return false;
        if (TryGetContainingContainer(toInsert, out var old) && !Remove(toInsert, old, reparent: false, force: force))
            return false;
        container.Entities.Add(toInsert);
        _xform.SetCoordinates(toInsert, new EntityCoordinates(container.Owner, Vector2.Zero));
        RaiseLocalEvent(container.Owner, new EntInsertedIntoContainerMessage(toInsert, container));
        RaiseLocalEvent(toInsert, new EntGotInsertedIntoContainerMessage(toInsert, container));
        return true;
    }

    /// <summary>Takes the entity out; it goes to <paramref name="destination"/>, else where the owner stands.</summary>
    public bool Remove(EntityUid toRemove, BaseContainer container, bool reparent = true, bool force = false, EntityCoordinates? destination = null)
    {
        if (!container.Entities.Remove(toRemove))
            return false;
        if (reparent)
            _xform.SetCoordinates(toRemove, destination ?? _xform.GetMoverCoordinates(container.Owner));
        // Only the owner hears of the removal here; the engine also raises
        // EntGotRemovedFromContainerMessage on the entity that came out.
        RaiseLocalEvent(container.Owner, new EntRemovedFromContainerMessage(toRemove, container));
        return true;
    }

    public bool TryRemoveFromContainer(EntityUid uid, bool force = false)
        => TryGetContainingContainer(uid, out var container) && Remove(uid, container, force: force);

    /// <summary>Takes everything out and deletes it.</summary>
    public void CleanContainer(BaseContainer container)
    {
        foreach (var uid in container.ContainedEntities.ToArray())
        {
            Remove(uid, container, reparent: false, force: true);
            EntityManager.DeleteEntity(uid);
        }
    }

    public List<EntityUid> EmptyContainer(BaseContainer container, bool force = false, EntityCoordinates? destination = null, bool reparent = true)
    {
        var removed = new List<EntityUid>();
        foreach (var uid in container.ContainedEntities.ToArray())
        {
            if (Remove(uid, container, reparent, force, destination))
                removed.Add(uid);
        }

        return removed;
    }
}

/// <summary>Raised on a container's owner when an entity goes in.</summary>
public sealed class EntInsertedIntoContainerMessage(EntityUid entity, BaseContainer container) : EntityEventArgs
{
    public readonly EntityUid Entity = entity;
    public readonly BaseContainer Container = container;
}

/// <summary>Raised on an entity when it goes into a container.</summary>
public sealed class EntGotInsertedIntoContainerMessage(EntityUid entity, BaseContainer container) : EntityEventArgs
{
    public readonly EntityUid Entity = entity;
    public readonly BaseContainer Container = container;
}

/// <summary>Raised on a container's owner when an entity comes out.</summary>
public sealed class EntRemovedFromContainerMessage(EntityUid entity, BaseContainer container) : EntityEventArgs
{
    public readonly EntityUid Entity = entity;
    public readonly BaseContainer Container = container;
}
