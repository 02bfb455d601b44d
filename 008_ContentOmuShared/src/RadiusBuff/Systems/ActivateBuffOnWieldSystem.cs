/*
 * Toggles a radius buff on wielding the same way the wear toggle does on equipping: wielding sets
 * Active to the opposite of Invert, and unwielding sets it to Invert. Each handler first checks
 * the item's WieldableComponent, so an event that disagrees with the item's current Wielded flag
 * changes nothing.
 */
using Content.Omu.Shared.RadiusBuff.Components;
using Content.Shared.Wieldable;
using Content.Shared.Wieldable.Components;

namespace Content.Omu.Shared.RadiusBuff.Systems;

public sealed class ActivateBuffOnWieldSystem : EntitySystem
{
    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<ActivateBuffOnWieldComponent, ItemWieldedEvent>(OnWield);
        SubscribeLocalEvent<ActivateBuffOnWieldComponent, ItemUnwieldedEvent>(OnUnwield);
    }

    private void OnWield(EntityUid ent, ActivateBuffOnWieldComponent comp, ItemWieldedEvent args)
    {
        if (!TryComp<RadiusBuffComponent>(ent, out var buffComp))
            return;

        // Stops unless the item reports itself wielded, and also when it has no WieldableComponent
        // at all.
        if (!TryComp<WieldableComponent>(ent, out var wieldable) || !wieldable.Wielded)
            return;

        buffComp.Active = !comp.Invert;
        Dirty(ent, buffComp);
    }

    private void OnUnwield(EntityUid ent, ActivateBuffOnWieldComponent comp, ItemUnwieldedEvent args)
    {
        if (!TryComp<RadiusBuffComponent>(ent, out var buffComp))
            return;

        // The unwield path needs Wielded to be false, the mirror of the check in OnWield.
        if (!TryComp<WieldableComponent>(ent, out var wieldable) || wieldable.Wielded)
            return;

        buffComp.Active = comp.Invert;
        Dirty(ent, buffComp);
    }
}
