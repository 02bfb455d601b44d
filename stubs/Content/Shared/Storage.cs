// Stand-in for the base game's storage: Content.Shared.Storage. The stored items are a container of the entity.
using Robust.Shared.Containers;

namespace Content.Shared.Storage
{
    [RegisterComponent]
    public sealed partial class StorageComponent : Component
    {
        [ViewVariables]
        public Container Container = default!;
    }

    public sealed class StorageSystem : EntitySystem
    {
        [Dependency] private readonly SharedContainerSystem _container = default!;

        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<StorageComponent, ComponentInit>(OnInit);
        }

        private void OnInit(Entity<StorageComponent> ent, ref ComponentInit args)
            => ent.Comp.Container = _container.EnsureContainer<Container>(ent, "storagebase");
    }
}

namespace Content.Shared.Storage.Components
{
    /// <summary>A closet: what is inside is in its container while it is closed.</summary>
    [RegisterComponent]
    public sealed partial class EntityStorageComponent : Component
    {
        public const string ContainerName = "entity_storage";

        [DataField]
        public bool Open;
    }
}

namespace Content.Shared.Storage.EntitySystems
{
    using Content.Shared.Storage.Components;
    using Robust.Shared.Containers;

    public sealed class SharedEntityStorageSystem : EntitySystem
    {
        [Dependency] private readonly SharedContainerSystem _container = default!;

        /// <summary>Opens the closet and lets out what is inside.</summary>
        public bool TryOpenStorage(EntityUid user, EntityUid target, bool silent = false)
        {
            if (!TryComp<EntityStorageComponent>(target, out var storage) || storage.Open)
                return false;
            storage.Open = true;
            if (_container.TryGetContainer(target, EntityStorageComponent.ContainerName, out var container))
                _container.EmptyContainer(container);
            return true;
        }
    }
}
