/*
 * Keeps a holder component on the suit wearer that lists their active loudspeaker modules.
 * Activation links the module to the wearer and adds it to the list; deactivation unlinks it and
 * drops the holder once the list is empty.
 */
using Content.Velrivo.Shared.Loudspeaker.Components;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.ModSuits.Modules;

public sealed partial class ModLoudspeakerModuleSystem : EntitySystem
{
    [SubscribeLocalEvent]
    private void OnActivated(Entity<ModLoudspeakerModuleComponent> ent, ref ModModuleActivatedEvent args)
    {
        if (args.Wearer is not {} user)
            return;

        ent.Comp.User = user;

        var comp = EnsureComp<LoudspeakerHolderComponent>(user);
        // Skipping duplicates matters because a repeated activation would otherwise leave a stale
        // entry after one removal and keep the holder alive.
        if (!comp.Loudspeakers.Contains(ent))
            comp.Loudspeakers.Add(ent);
    }

    [SubscribeLocalEvent]
    private void OnDeactivated(Entity<ModLoudspeakerModuleComponent> ent, ref ModModuleDeactivatedEvent args)
    {
        if (ent.Comp.User is not {} user)
            return;

        // The link is cleared before the holder check, so the module is unlinked even when the
        // wearer has no holder.
        ent.Comp.User = null;

        if (!TryComp<LoudspeakerHolderComponent>(user, out var comp))
            return;

        comp.Loudspeakers.Remove(ent);
        if (comp.Loudspeakers.Count == 0)
            RemComp(user, comp); // no more loudspeakers
    }
}
