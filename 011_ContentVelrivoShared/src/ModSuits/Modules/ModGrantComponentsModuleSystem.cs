/*
 * Adds a configured set of components to an entity while a suit module is active, and removes them
 * when it turns off. On activation the module's target setting picks the recipient: the suit, its
 * wearer, or the suit part in a configured slot. The recipient gets the components, is stored in
 * GrantedTo, and may have its item toggle switched on. Deactivation undoes this through GrantedTo,
 * so it needs no new target lookup. Wearer grants move to each new wearer while the module stays
 * active.
 */
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Velrivo.Shared.ModSuits.Systems;
using Content.Shared.Item.ItemToggle;
using Content.Shared.Item.ItemToggle.Components;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

public sealed partial class ModGrantComponentsModuleSystem : EntitySystem
{
    [Dependency] private readonly ItemToggleSystem _itemToggle = default!;
    [Dependency] private readonly ModSuitSystem _modSuit = default!;

    [SubscribeLocalEvent]
    private void OnActivated(Entity<ModGrantComponentsModuleComponent> ent, ref ModModuleActivatedEvent args)
    {
        // Without a ModSuitComponent the target cannot be resolved, so activation grants nothing.
        if (!TryComp(args.Suit, out ModSuitComponent? suit))
            return;

        Grant(ent, GetTarget(ent, (args.Suit, suit), args.Wearer));
    }

    [SubscribeLocalEvent]
    private void OnDeactivated(Entity<ModGrantComponentsModuleComponent> ent, ref ModModuleDeactivatedEvent args)
    {
        Revoke(ent);
    }

    [SubscribeLocalEvent]
    private void OnWearerChanged(
        Entity<ModGrantComponentsModuleComponent> ent,
        ref ModSuitWearerChangedEvent args)
    {
        // Only Wearer grants follow the wearer, and only while the module is on, so an
        // inactive module is not switched on by a wearer change.
        if (ent.Comp.Target != ModGrantTarget.Wearer || !Comp<ModModuleComponent>(ent).Active)
            return;

        // Revoking first takes the components off the old wearer and clears GrantedTo; a null
        // NewWearer leaves nothing granted.
        Revoke(ent);
        Grant(ent, args.NewWearer);
    }

    private EntityUid? GetTarget(
        Entity<ModGrantComponentsModuleComponent> ent,
        Entity<ModSuitComponent> suit,
        EntityUid? wearer)
    {
        // Any target other than Suit or Wearer uses the part in the configured slot, and yields
        // null when no slot is set.
        return ent.Comp.Target switch
        {
            ModGrantTarget.Suit => suit.Owner,
            ModGrantTarget.Wearer => wearer,
            _ => ent.Comp.Slot is { } slot ? _modSuit.GetPart(suit, slot) : null,
        };
    }

    private void Grant(Entity<ModGrantComponentsModuleComponent> ent, EntityUid? target)
    {
        // A missing or deleting target skips the grant and leaves GrantedTo as it was.
        if (target is not { } actualTarget || TerminatingOrDeleted(actualTarget))
            return;

        _modSuit.GrantComponents(actualTarget, ent.Comp.Components);
        ent.Comp.GrantedTo = actualTarget;
        Dirty(ent);

        if (ent.Comp.ToggleItem)
            _itemToggle.TryActivate((actualTarget, null as ItemToggleComponent), null, true, false);
    }

    private void Revoke(Entity<ModGrantComponentsModuleComponent> ent)
    {
        if (ent.Comp.GrantedTo is not { } actualTarget)
            return;

        // GrantedTo is cleared before the deletion check, so a recipient being deleted is
        // forgotten without toggle or revoke calls.
        ent.Comp.GrantedTo = null;
        Dirty(ent);

        if (TerminatingOrDeleted(actualTarget))
            return;

        // The toggle is switched off before the components are removed, the reverse of Grant's
        // order.
        if (ent.Comp.ToggleItem)
            _itemToggle.TryDeactivate((actualTarget, null as ItemToggleComponent), null, true, false);

        _modSuit.RevokeComponents(actualTarget, ent.Comp.Components);
    }
}
