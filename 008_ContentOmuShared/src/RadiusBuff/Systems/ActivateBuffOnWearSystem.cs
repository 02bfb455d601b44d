/*
 * Switches a radius buff on when its item is equipped and off when it is unequipped, or the other
 * way round when Invert is set. Items without a RadiusBuffComponent are skipped.
 */
using Content.Omu.Shared.RadiusBuff.Components;
using Content.Shared.Inventory.Events;

namespace Content.Omu.Shared.RadiusBuff.Systems;

public sealed class ActivateBuffOnWearSystem : EntitySystem
{
    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<ActivateBuffOnWearComponent, GotEquippedEvent>(OnEquip);
        SubscribeLocalEvent<ActivateBuffOnWearComponent, GotUnequippedEvent>(OnUnequip);
    }

    private void OnEquip(EntityUid ent, ActivateBuffOnWearComponent comp, GotEquippedEvent args)
    {
        if (!TryComp<RadiusBuffComponent>(ent, out var buffComp))
            return;

        // With Invert false, equipping sets Active to true; with Invert true, equipping sets it to
        // false.
        buffComp.Active = !comp.Invert;
        // Dirty marks the component changed so the new Active value is sent to clients.
        Dirty(ent, buffComp);
    }

    private void OnUnequip(EntityUid ent, ActivateBuffOnWearComponent comp, GotUnequippedEvent args)
    {
        if (!TryComp<RadiusBuffComponent>(ent, out var buffComp))
            return;

        buffComp.Active = comp.Invert;
        Dirty(ent, buffComp);
    }
}
