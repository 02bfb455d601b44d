/*
 * Swaps component sets on the entity holding an implant: on implanting, the implant's Added
 * components go onto the host and its Removed ones come off, and on removal the two lists are
 * applied the other way round.
 */
using Content.Velrivo.Server.Implants.Components;
using Content.Shared.Implants;
using JetBrains.Annotations;

namespace Content.Velrivo.Server.Implants.Systems;

public sealed class ComponentsImplantSystem : EntitySystem
{
    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<ComponentsImplantComponent, ImplantImplantedEvent>(OnImplanted);
        SubscribeLocalEvent<ComponentsImplantComponent, ImplantRemovedEvent>(OnRemoved);
    }

    public void OnImplanted(Entity<ComponentsImplantComponent> ent, ref ImplantImplantedEvent args)
    {
        if (ent.Comp.Added != null)
            EntityManager.AddComponents(args.Implanted, ent.Comp.Added, true);

        if (ent.Comp.Removed != null)
            EntityManager.RemoveComponents(args.Implanted, ent.Comp.Removed);
    }

    public void OnRemoved(Entity<ComponentsImplantComponent> ent, ref ImplantRemovedEvent args)
    {
        var implanted = args.Implanted;

        // Either list may be null and is then skipped; the Removed list is added back first, then
        // the Added list is taken away.
        if (ent.Comp.Removed != null)
            EntityManager.AddComponents(implanted, ent.Comp.Removed, true);

        if (ent.Comp.Added != null)
            EntityManager.RemoveComponents(implanted, ent.Comp.Added);
    }
}
