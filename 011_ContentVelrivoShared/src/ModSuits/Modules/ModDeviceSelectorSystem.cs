/*
 * Gives the wearer of a suit an action that opens a radial menu of device choices for a module,
 * then applies the chosen entry to the module's device. The action entity is created at map init
 * and stored on the component. Wearer changes, installs and removals attach it to or detach it
 * from the current wearer through the shared grant and remove helpers. Using the action opens the
 * menu on the server, and the menu's selection message is checked again before the device is set.
 */
using System.Linq;
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Velrivo.Shared.ModSuits.Systems;
using Content.Trauma.Common.RadialSelector;
using Content.Shared.Actions;
using Content.Shared.Actions.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.Network;
using Robust.Shared.Prototypes;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.ModSuits.Modules;

public sealed class ModDeviceSelectorSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly INetManager _net = default!;
    [Dependency] private readonly IPrototypeManager _proto = default!;
    [Dependency] private readonly ActionContainerSystem _actionContainer = default!;
    [Dependency] private readonly ModDeviceModuleSystem _device = default!;
    [Dependency] private readonly ModSuitSystem _modSuit = default!;
    [Dependency] private readonly SharedActionsSystem _actions = default!;
    [Dependency] private readonly SharedUserInterfaceSystem _ui = default!;

    [SubscribeLocalEvent]
    private void OnMapInit(Entity<ModDeviceSelectorComponent> ent, ref MapInitEvent args)
    {
        // EnsureAction reuses the stored action entity or creates one from SelectAction, writing
        // it back into SelectActionEntity by ref; if that fails there is no action to give an
        // icon.
        if (!_actionContainer.EnsureAction(ent, ref ent.Comp.SelectActionEntity, ent.Comp.SelectAction))
            return;
        // The action shows the module entity itself as its icon; Dirty sends the new action
        // reference to clients.
        _actions.SetEntityIcon(ent.Comp.SelectActionEntity.Value, ent.Owner);
        Dirty(ent);
    }

    [SubscribeLocalEvent]
    private void OnWearerChanged(Entity<ModDeviceSelectorComponent> ent, ref ModSuitWearerChangedEvent args)
    {
        // Removal from the old wearer runs before granting to the new one, so a swap ends with the
        // action held only by the new wearer.
        if (args.OldWearer is {} old)
            RemoveSelectAction(ent, old);
        if (args.NewWearer is {} wearer)
            GrantSelectAction(ent, wearer);
    }

    [SubscribeLocalEvent]
    private void OnInstalled(Entity<ModDeviceSelectorComponent> ent, ref ModModuleInstalledEvent args)
    {
        // Installing into a suit that nobody wears grants nothing here; the wearer-changed handler
        // grants it once someone puts the suit on.
        if (!TryComp<ModSuitComponent>(args.Suit, out var comp) || comp.Wearer is not {} wearer)
            return;

        GrantSelectAction(ent, wearer);
    }

    [SubscribeLocalEvent]
    private void OnRemoved(Entity<ModDeviceSelectorComponent> ent, ref ModModuleRemovedEvent args)
    {
        // The holder is read from the action's attached entity, so no suit lookup is needed to
        // find who to take it from.
        if (_actions.GetAction((ent.Comp.SelectActionEntity)) is {Comp.AttachedEntity: {} wearer} action)
            RemoveSelectAction(ent, wearer);
    }

    private void GrantSelectAction(Entity<ModDeviceSelectorComponent> ent, EntityUid wearer)
    {
        // Skipped while the client applies server state, when the action entity is missing, or
        // when this wearer already holds it, so the same action is not added twice.
        if (_timing.ApplyingState
            || _actions.GetAction(ent.Comp.SelectActionEntity) is not {} action
            || action.Comp.AttachedEntity == wearer)
            return;

        _actions.AddAction(wearer, action, ent.Owner);
    }

    private void RemoveSelectAction(Entity<ModDeviceSelectorComponent> ent, EntityUid user)
    {
        // Only detaches when the action is attached to exactly this user; a different holder or no
        // holder leaves the action alone.
        if (_timing.ApplyingState
            || _actions.GetAction(ent.Comp.SelectActionEntity) is not {Comp.AttachedEntity: {} attachedEnt} action
            || attachedEnt != user)
            return;

        _actions.RemoveProvidedAction(user, ent.Owner, action);
    }

    [SubscribeLocalEvent]
    private void OnSelectAction(Entity<ModDeviceSelectorComponent> ent, ref ModSelectDeviceActionEvent args)
    {
        // Only the suit's current wearer with access may open the menu; any other performer leaves
        // the event unhandled.
        if (args.Handled
            || !_modSuit.TryGetModuleSuit(ent, out var suit)
            || suit.Comp.Wearer != args.Performer
            || !_modSuit.CanAccess(suit, args.Performer))
            return;

        // Handled is set on both client and server so the predicting client also stops here, but
        // only the server sets the state and opens the UI.
        args.Handled = true;

        if (_net.IsClient)
            return;

        // The state is set before opening so the menu lists this module's Entries as soon as it
        // appears.
        _ui.SetUiState(ent.Owner, RadialSelectorUiKey.Key, new RadialSelectorState(ent.Comp.Entries, true));
        _ui.OpenUi(ent.Owner, RadialSelectorUiKey.Key, args.Performer);
    }

    [SubscribeLocalEvent]
    private void OnSelected(Entity<ModDeviceSelectorComponent> ent, ref RadialSelectorSelectedMessage args)
    {
        // The menu is closed first, so it closes even if the choice below is rejected.
        _ui.CloseUi(ent.Owner, RadialSelectorUiKey.Key, args.Actor);

        var selected = args.SelectedItem;

        // The client's selection is checked again: the actor must still wear the suit, the module
        // must have a device component, and the prototype must be one of Entries and must exist.
        if (!_modSuit.TryGetModuleSuit(ent, out var suit)
            || suit.Comp.Wearer != args.Actor
            || !TryComp(ent, out ModDeviceModuleComponent? module)
            || ent.Comp.Entries.All(entry => entry.Prototype != selected)
            || !_proto.HasIndex<EntityPrototype>(selected))
            return;

        _device.SetDevice((ent, module), selected);
    }
}
