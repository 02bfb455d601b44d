/*
 * Links a cloak module to its wearer. Activating the module adds a ModCloakedComponent that points
 * back at the module. Deactivating removes that component only if it still points at the same
 * module. While the wearer is cloaked, a melee attack, a gun shot, or damage from another origin
 * switches the module off through ModSuitSystem.
 */
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Velrivo.Shared.ModSuits.Systems;
using Content.Shared.Damage.Systems;
using Content.Shared.Interaction;
using Content.Shared.Movement.Systems;
using Content.Shared.Popups;
using Content.Shared.Weapons.Melee.Events;
using Content.Shared.Weapons.Ranged.Events;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.ModSuits.Modules;

public sealed class ModCloakModuleSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly ModSuitSystem _modSuit = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;

    [SubscribeLocalEvent]
    private void OnActivated(Entity<ModCloakModuleComponent> ent, ref ModModuleActivatedEvent args)
    {
        if (args.Wearer is not { } wearer)
        {
            return;
        }

        var cloaked = EnsureComp<ModCloakedComponent>(wearer);
        // BreakCloak uses this to find the module to switch off, and OnDeactivated uses it to
        // check that the cloak belongs to this module.
        cloaked.Module = ent;
        Dirty(wearer, cloaked);
    }

    [SubscribeLocalEvent]
    private void OnDeactivated(Entity<ModCloakModuleComponent> ent, ref ModModuleDeactivatedEvent args)
    {
        // The owner check stops one module's deactivation from removing a cloak that another
        // module set.
        if (args.Wearer is not { } wearer ||
            !TryComp(wearer, out ModCloakedComponent? cloaked) ||
            cloaked.Module != ent.Owner)
        {
            return;
        }

        RemComp(wearer, cloaked);
    }

    [SubscribeLocalEvent]
    private void OnMeleeAttack(Entity<ModCloakedComponent> ent, ref MeleeAttackEvent args)
    {
        BreakCloak(ent);
    }

    [SubscribeLocalEvent]
    private void OnGunShot(Entity<ModCloakedComponent> ent, ref SelfBeforeGunShotEvent args)
    {
        BreakCloak(ent);
    }

    [SubscribeLocalEvent]
    private void OnDamaged(Entity<ModCloakedComponent> ent, ref DamageChangedEvent args)
    {
        // Only a damage increase with a known origin other than the wearer breaks the cloak.
        // Self-inflicted, unsourced or healing changes do not.
        if (args.DamageIncreased && args.Origin.HasValue && args.Origin != ent.Owner)
        {
            BreakCloak(ent);
        }
    }

    private void BreakCloak(Entity<ModCloakedComponent> ent)
    {
        // This is skipped while applying game state, so state replays do not toggle the module.
        // The module must still exist, be active and belong to a suit.
        if (_timing.ApplyingState ||
            ent.Comp.Module is not { } moduleUid ||
            !TryComp<ModModuleComponent>(moduleUid, out var module) ||
            !module.Active ||
            !_modSuit.TryGetModuleSuit(moduleUid, out var modSuit))
        {
            return;
        }

        _modSuit.SetModuleActive(modSuit, (moduleUid, module), false);
        _popup.PopupClient(Loc.GetString("modsuit-cloak-broken"), ent, ent, PopupType.SmallCaution);
    }
}
