// Stand-in for the base game's storage: Content.Shared.Storage. The stored items are a container of the entity.
using Robust.Shared.Containers;

namespace Content.Shared.Storage;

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
