/*
 * Runs a wearable suit made of separately worn parts and installable modules, all kept in
 * containers on the suit entity. Wearing the suit in its required slot records a wearer. Parts are
 * deployed onto or retracted from the wearer's matching inventory slots through a timed queue.
 * Activation seals each part one step at a time before the suit becomes Active, and deactivation
 * walks the parts in reverse. Update drives three tick loops in order: deploy queues, activation
 * steps and a once-per-second power alert, while power comes from a battery found through the core
 * item slot and sets module state, battery drain and movement speed.
 */
using System.Linq;
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Shared.ActionBlocker;
using Content.Shared.Actions;
using Content.Shared.Alert;
using Content.Shared.Clothing;
using Content.Shared.Clothing.EntitySystems;
using Content.Shared.Containers.ItemSlots;
using Content.Shared.Damage.Systems;
using Content.Shared.Database;
using Content.Shared.DoAfter;
using Content.Shared.Examine;
using Content.Shared.Hands.Components;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.IdentityManagement;
using Content.Shared.Interaction;
using Content.Shared.Inventory;
using Content.Shared.Inventory.Events;
using Content.Shared.Movement.Systems;
using Content.Shared.Popups;
using Content.Shared.Power;
using Content.Shared.Power.Components;
using Content.Shared.Power.EntitySystems;
using Content.Shared.PowerCell;
using Content.Shared.PowerCell.Components;
using Content.Shared.Rounding;
using Content.Shared.Verbs;
using Content.Shared.Wires;
using Content.Shared.Whitelist;
using Robust.Shared.Analyzers;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Map;
using Robust.Shared.Network;
using Robust.Shared.Physics.Components;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Timing;
using Robust.Shared.Utility;

namespace Content.Velrivo.Shared.ModSuits.Systems;

/// <summary>
/// Main ModSuit system: part and module containers, activation, deployment, access,
/// power drain, and per-module actions.
/// </summary>
public sealed partial class ModSuitSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly INetManager _net = default!;
    [Dependency] private readonly IPrototypeManager _proto = default!;
    [Dependency] private readonly ISharedPlayerManager _player = default!;

    [Dependency] private readonly ActionBlockerSystem _actionBlocker = default!;
    [Dependency] private readonly ActionContainerSystem _actionContainer = default!;
    [Dependency] private readonly AlertsSystem _alerts = default!;
    [Dependency] private readonly HideLayerClothingSystem _hideLayer = default!;
    [Dependency] private readonly InventorySystem _inventory = default!;
    [Dependency] private readonly ItemSlotsSystem _itemSlots = default!;
    [Dependency] private readonly MetaDataSystem _metaData = default!;
    [Dependency] private readonly MovementSpeedModifierSystem _movementSpeed = default!;
    [Dependency] private readonly PowerCellSystem _powerCell = default!;
    [Dependency] private readonly SharedActionsSystem _actions = default!;
    [Dependency] private readonly SharedAppearanceSystem _appearance = default!;
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedBatterySystem _battery = default!;
    [Dependency] private readonly SharedContainerSystem _container = default!;
    [Dependency] private readonly SharedDoAfterSystem _doAfter = default!;
    [Dependency] private readonly SharedHandsSystem _hands = default!;
    [Dependency] private readonly SharedInteractionSystem _interaction = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;
    [Dependency] private readonly SharedUserInterfaceSystem _ui = default!;
    [Dependency] private readonly SharedWiresSystem _wires = default!;
    [Dependency] private readonly ToggleableClothingSystem _toggleableClothing = default!;
    [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;

    /// <summary>
    /// Slot ids for the outer clothing and the suit storage slot that hangs off it; only a part
    /// deployed to or retracted from OuterClothingSlot makes the suit storage item get stashed and
    /// put back.
    /// </summary>
    private const string OuterClothingSlot = "outerClothing";
    private const string SuitStorageSlot = "suitstorage";

    /// <summary>
    /// Next game time at which UpdatePowerAlerts may run; it moves forward by PowerAlertInterval
    /// each time it runs, so alerts refresh at most once per interval rather than every tick.
    /// </summary>
    private TimeSpan _nextPowerAlertUpdate;

    /// <summary>
    /// Parts this system is equipping or unequipping right now. OnPartUnequipAttempt and
    /// OnPartGotUnequipped check it so the system's own moves are neither blocked nor treated as
    /// the part being pulled off; each entry is added right before the inventory call and removed
    /// right after.
    /// </summary>
    private readonly HashSet<EntityUid> _movingParts = new();

    private static readonly TimeSpan PowerAlertInterval = TimeSpan.FromSeconds(1);

    /// <summary>
    /// Toggles the suit between inactive and active (and aborts an in-progress transition).
    /// </summary>
    public bool TryToggleActivation(Entity<ModSuitComponent> ent, EntityUid? user)
    {
        // Only the Inactive branch checks CanAccess, and only when there is a user; an Active suit
        // starts deactivation with no access check, and the two transitional states just report
        // which way the suit is already going.
        switch (ent.Comp.State)
        {
            case ModSuitState.Inactive:
                if (user != null && !CanAccess(ent, user.Value))
                    return false;
                return TryStartActivation(ent, user);
            case ModSuitState.Active:
                StartDeactivation(ent);
                return true;
            default:
                PopupFail(ent, user, ent.Comp.State == ModSuitState.Activating
                    ? "modsuit-already-activating"
                    : "modsuit-already-deactivating");
                return false;
        }
    }

    public bool TryStartActivation(Entity<ModSuitComponent> ent, EntityUid? user)
    {
        // Fails without feedback when not Inactive or unworn, since sealing needs a wearer whose
        // slots hold the parts; the later checks show a failure popup and sound to the user
        // instead.
        if (ent.Comp.State != ModSuitState.Inactive || ent.Comp.Wearer == null)
            return false;

        if (ent.Comp.DeployQueue.Count > 0)
        {
            PopupFail(ent, user, "modsuit-deploying");
            return false;
        }

        // AllPartsDeployed needs each part in the wearer's slot of the same name, which is
        // stricter than IsPartDeployed, which only asks whether the part is outside the suit body.
        if (!AllPartsDeployed(ent))
        {
            PopupFail(ent, user, "modsuit-deploy-all-first");
            return false;
        }

        if (HasOpenPanel(ent))
        {
            PopupFail(ent, user, "modsuit-close-panel-first");
            return false;
        }

        // Only the theme's base drain must be available up front, since module idle and active
        // power are only added to the drain once the suit is Active.
        if (!HasCharge(ent, GetThemeDrain(ent)))
        {
            PopupFail(ent, user, "modsuit-no-power");
            return false;
        }

        var theme = _proto.Index(ent.Comp.Theme);
        ent.Comp.State = ModSuitState.Activating;
        // Parts seal in the dictionary's key order, one per ActivationStepTime. Example with three
        // parts and a 1 second step: the parts seal about 1, 2 and 3 seconds after start, and
        // FinishActivation runs on the step after the queue empties, about 4 seconds in.
        ent.Comp.ActivationQueue = new List<string>(ent.Comp.PartEntities.Keys);
        ent.Comp.NextActivationStep = _timing.CurTime + theme.ActivationStepTime;
        Dirty(ent);

        RaiseUpdated(ent);

        // The action shows as toggled at once, while the state is still Activating, so the button
        // reflects the pending change.
        _actions.SetToggled(ent.Comp.ActivateActionEntity, true);
        if (user != null)
            _popup.PopupClient(Loc.GetString("modsuit-activating"), ent, user.Value);
        return true;
    }

    public void StartDeactivation(Entity<ModSuitComponent> ent)
    {
        if (ent.Comp.State != ModSuitState.Active)
            return;

        // Modules go off before unsealing starts; powerLoss is false, so modules flagged to run
        // while inactive stay on.
        DeactivateAllModules(ent, false);

        var theme = _proto.Index(ent.Comp.Theme);
        // Reversed key order, so the last part sealed during activation is the first to unseal.
        var queue = new List<string>(ent.Comp.PartEntities.Keys);
        queue.Reverse();

        ent.Comp.State = ModSuitState.Deactivating;
        ent.Comp.ActivationQueue = queue;
        ent.Comp.NextActivationStep = _timing.CurTime + theme.ActivationStepTime;
        Dirty(ent);

        RaiseUpdated(ent);

        _actions.SetToggled(ent.Comp.ActivateActionEntity, false);
        // With the state now Deactivating, GetTotalDrain counts only the theme drain and
        // OnSpeedRefresh no longer applies the unpowered penalty, so the battery rate, speed and
        // alert are refreshed right away.
        RefreshDrain(ent);
        RefreshSpeed(ent);
        UpdatePowerAlert(ent);
    }

    private void UpdateActivation()
    {
        var now = _timing.CurTime;
        var query = EntityQueryEnumerator<ModSuitComponent>();
        while (query.MoveNext(out var uid, out var comp))
        {
            // Each suit advances at most one step per tick and only once NextActivationStep has
            // passed; ShouldStep keeps a client from stepping suits not worn by its local player.
            if (comp.State is not (ModSuitState.Activating or ModSuitState.Deactivating))
                continue;
            if (now < comp.NextActivationStep)
                continue;
            if (!ShouldStep(comp))
                continue;

            var suit = (uid, comp);

            // A transition that has lost its wearer is shut down without feedback, since there is
            // nobody to show it to.
            if (comp.Wearer == null)
            {
                ForceDeactivate(suit, silent: true);
                continue;
            }

            var activating = comp.State == ModSuitState.Activating;
            if (comp.ActivationQueue.Count > 0)
            {
                // Pops the front slot. For an activating suit, a part that is back in the suit
                // body aborts the whole activation with sound and popup; a slot with no part
                // entity or no ModPartComponent is skipped but still costs one step.
                var slot = comp.ActivationQueue[0];
                comp.ActivationQueue.RemoveAt(0);

                if (comp.PartEntities.TryGetValue(slot, out var partUid) &&
                    TryComp<ModPartComponent>(partUid, out var partComp))
                {
                    if (activating && !IsPartDeployed(suit, slot))
                    {
                        ForceDeactivate(suit, silent: false);
                        continue;
                    }

                    // The same call seals while activating and unseals while deactivating, playing
                    // each part's own sound and popup.
                    SetPartSealed((partUid, partComp), suit, activating, silent: false);
                }

                comp.NextActivationStep = now + _proto.Index(comp.Theme).ActivationStepTime;
                Dirty(uid, comp);
                RaiseUpdated(uid);
                continue;
            }

            // Reached only on the step after the queue is already empty, so the final state change
            // waits one more ActivationStepTime after the last part.
            if (activating)
                FinishActivation(suit, silent: false);
            else
                FinishDeactivation(suit, silent: false);
        }
    }

    private void FinishActivation(Entity<ModSuitComponent> ent, bool silent)
    {
        ent.Comp.State = ModSuitState.Active;
        ent.Comp.ActivationQueue.Clear();
        // Powered is recomputed from the battery here because SetPowered only reacts to changes;
        // any charge above zero counts, and no core or battery means unpowered.
        ent.Comp.Powered = GetBattery(ent) is { } cell && _battery.GetCharge(cell.AsNullable()) > 0f;
        Dirty(ent);

        RaiseUpdated(ent);

        _actions.SetToggled(ent.Comp.ActivateActionEntity, true);
        _appearance.SetData(ent, ModSuitVisuals.Sealed, true);

        if (!silent && ent.Comp.Wearer is { } wearer)
        {
            _audio.PlayPredicted(ent.Comp.ActivateSound, ent, wearer);
            _popup.PopupClient(Loc.GetString("modsuit-activated"), wearer, wearer);
        }

        // Passive modules only start on a powered suit; an Active suit without power instead gets
        // the slowdown applied in OnSpeedRefresh.
        if (ent.Comp.Powered)
            ActivatePassiveModules(ent);

        // Refreshing after the state change lets GetTotalDrain add the module idle and active
        // power that only counts while Active.
        RefreshDrain(ent);
        RefreshSpeed(ent);
        UpdatePowerAlert(ent);
    }

    private void FinishDeactivation(Entity<ModSuitComponent> ent, bool silent)
    {
        ent.Comp.State = ModSuitState.Inactive;
        ent.Comp.ActivationQueue.Clear();
        Dirty(ent);

        RaiseUpdated(ent);

        _actions.SetToggled(ent.Comp.ActivateActionEntity, false);
        _appearance.SetData(ent, ModSuitVisuals.Sealed, false);

        if (!silent && ent.Comp.Wearer is { } wearer)
        {
            _audio.PlayPredicted(ent.Comp.DeactivateSound, ent, wearer);
            _popup.PopupClient(Loc.GetString("modsuit-deactivated"), wearer, wearer);
        }

        RefreshDrain(ent);
        RefreshSpeed(ent);
        UpdatePowerAlert(ent);
    }

    /// <summary>
    /// Instantly shuts the suit down, unsealing every part.
    /// </summary>
    public void ForceDeactivate(Entity<ModSuitComponent> ent, bool silent)
    {
        // Works from any state but Inactive, including mid-transition: every still sealed part is
        // unsealed without feedback and FinishDeactivation clears the queue, so only the final
        // deactivation feedback depends on silent.
        if (ent.Comp.State == ModSuitState.Inactive)
            return;

        DeactivateAllModules(ent, false);

        foreach (var partUid in ent.Comp.PartEntities.Values)
        {
            if (TryComp<ModPartComponent>(partUid, out var part) && part.Sealed)
                SetPartSealed((partUid, part), ent, sealing: false, silent: true);
        }

        FinishDeactivation(ent, silent);
    }

    /// <summary>
    /// Instantly seals every part and activates the suit without feedback.
    /// </summary>
    public void ForceActivate(Entity<ModSuitComponent> ent)
    {
        // Needs every part already worn in its slot; unlike TryStartActivation it does not check
        // the panel, charge or deploy queue, and it skips the stepped sealing.
        if (ent.Comp.State == ModSuitState.Active || !AllPartsDeployed(ent))
            return;

        foreach (var partUid in ent.Comp.PartEntities.Values)
        {
            if (TryComp<ModPartComponent>(partUid, out var part) && !part.Sealed)
                SetPartSealed((partUid, part), ent, sealing: true, silent: true);
        }

        FinishActivation(ent, silent: true);
    }

    /// <summary>
    /// Breaks an in-progress or completed seal with a sound, e.g. when the wearer pulls a helmet off mid seal.
    /// </summary>
    private void BreakSeal(Entity<ModSuitComponent> ent)
    {
        // The wearer is read first so the warning popup and seal broken sound go to whoever wore
        // the suit; ForceDeactivate runs with silent set, so only this louder feedback plays.
        var wearer = ent.Comp.Wearer;
        ForceDeactivate(ent, silent: true);

        if (wearer is not { } worn)
            return;

        _popup.PopupClient(Loc.GetString("modsuit-seal-broken"), worn, worn, PopupType.LargeCaution);
        _audio.PlayPredicted(ent.Comp.SealBrokenSound, ent, worn);
    }

    /// <summary>
    /// Seals or unseals a part: swaps its hide-layer visuals, grants or revokes its sealed components and plays feedback.
    /// </summary>
    private void SetPartSealed(Entity<ModPartComponent> part, Entity<ModSuitComponent> suit, bool sealing, bool silent)
    {
        // Calling with the current state does nothing, so callers can unseal parts without
        // checking first.
        if (part.Comp.Sealed == sealing)
            return;

        // Wearer layer hiding is switched off before and back on after the sealed state and
        // appearance change, so any hiding that depends on the part's state is applied again
        // against the new state.
        _hideLayer.SetWearerLayersHidden(part.Owner, false);

        // A part with ModSealedComponentsComponent gains its components when sealed and loses them
        // when unsealed; RevokeComponents then puts back any of those the part's prototype also
        // defines.
        if (TryComp<ModSealedComponentsComponent>(part, out var sealedComponents))
        {
            if (sealing)
                GrantComponents(part.Owner, sealedComponents.Components);
            else
                RevokeComponents(part.Owner, sealedComponents.Components);
        }

        part.Comp.Sealed = sealing;
        Dirty(part);

        _appearance.SetData(part.Owner, ModSuitVisuals.Sealed, sealing);
        _hideLayer.SetWearerLayersHidden(part.Owner, true);

        if (!silent && suit.Comp.Wearer is { } wearer)
        {
            _audio.PlayPredicted(part.Comp.SealSound, wearer, wearer);
            _popup.PopupClient(Loc.GetString(sealing ? part.Comp.SealUpPopup : part.Comp.SealDownPopup, ("part", part.Owner)), wearer, wearer,
                sealing ? PopupType.Small : PopupType.SmallCaution);
        }
    }

    /// <summary>
    /// Grants components to the entity.
    /// </summary>
    public void GrantComponents(EntityUid target, ComponentRegistry registry)
    {
        // Entities being deleted are skipped, so components are never added to a part or module on
        // its way out.
        if (TerminatingOrDeleted(target))
            return;

        EntityManager.AddComponents(target, registry);
    }

    /// <summary>
    /// Re-adds one specific component to the part, from its sealed components while sealed, otherwise from its prototype.
    /// </summary>
    public void RestoreComponent(EntityUid part, string componentName)
    {
        if (TerminatingOrDeleted(part))
            return;

        // Picks one source: the sealed registry entry when the part is sealed and that registry
        // has the name, otherwise the prototype's entry. If neither has it nothing is added.
        // Example: a sealed part whose sealed registry lacks the name falls through to its
        // prototype.
        var registry = new ComponentRegistry();
        if (TryComp<ModPartComponent>(part, out var partComp) &&
            partComp.Sealed &&
            TryComp<ModSealedComponentsComponent>(part, out var sealed_) &&
            sealed_.Components.TryGetValue(componentName, out var entry))
        {
            registry[componentName] = entry;
        }
        else if (MetaData(part).EntityPrototype is { } prototype &&
            prototype.Components.TryGetValue(componentName, out var prototypeEntry))
        {
            registry[componentName] = prototypeEntry;
        }

        if (registry.Count > 0)
            EntityManager.AddComponents(part, registry);
    }

    /// <summary>
    /// Removes the registry's components from the entity, then restores those its prototype defines.
    /// </summary>
    public void RevokeComponents(EntityUid target, ComponentRegistry registry)
    {
        if (TerminatingOrDeleted(target))
            return;

        // Removes every registry component, including ones the prototype also defines; the loop
        // below restores those from the prototype so unsealing does not strip the part's base
        // components.
        EntityManager.RemoveComponents(target, registry);

        // Re-add anything the part's own prototype defines with the same name
        if (MetaData(target).EntityPrototype is not { } prototype)
            return;

        var restore = new ComponentRegistry();
        // Example: a registry holding components A and B, on a part whose prototype defines B,
        // removes both and then re-adds only B with the prototype's values.
        foreach (var name in registry.Keys)
        {
            if (prototype.Components.TryGetValue(name, out var entry))
                restore[name] = entry;
        }

        if (restore.Count > 0)
            EntityManager.AddComponents(target, restore);
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);
        UpdateDeployQueues();
        UpdateActivation();
        UpdatePowerAlerts();
    }

    #region Container setup and events

    [SubscribeLocalEvent]
    private void OnSuitInit(Entity<ModSuitComponent> ent, ref ComponentInit args)
    {
        // Containers are made at component init so they already exist when MapInit spawns parts
        // and modules into them.
        ent.Comp.PartsContainer = _container.EnsureContainer<Container>(ent,
            ent.Comp.PartsContainerId);
        ent.Comp.ModulesContainer = _container.EnsureContainer<Container>(ent,
            ent.Comp.ModulesContainerId);
    }

    [SubscribeLocalEvent]
    private void OnPartInit(Entity<ModPartComponent> ent, ref ComponentInit args)
    {
        // A ContainerSlot holds at most one item: the clothing the part displaced from its slot
        // when deployed.
        ent.Comp.StoredContainer = _container.EnsureContainer<ContainerSlot>(ent,
            ent.Comp.StoredContainerId);
    }

    [SubscribeLocalEvent]
    private void OnSuitMapInit(Entity<ModSuitComponent> ent, ref MapInitEvent args)
    {
        // Actions are created here and handed out through OnGetActions; parts and modules spawn
        // only into empty containers, so a suit that already holds them is not filled twice.
        _actionContainer.EnsureAction(ent.Owner, ref ent.Comp.ActivateActionEntity, ent.Comp.ActivateAction);
        _actionContainer.EnsureAction(ent.Owner, ref ent.Comp.DeployActionEntity, ent.Comp.DeployAction);
        SpawnParts(ent);
        SpawnStartingModules(ent);
        Dirty(ent);
    }

    [SubscribeLocalEvent]
    private void OnSuitShutdown(Entity<ModSuitComponent> ent, ref ComponentShutdown args)
    {
        // Part deletion happens only on the server, and parts already being deleted are skipped.
        if (_net.IsClient)
            return;

        foreach (var partUid in ent.Comp.PartEntities.Values)
        {
            if (!TerminatingOrDeleted(partUid))
                QueueDel(partUid);
        }
    }

    [SubscribeLocalEvent]
    private void OnGetActions(Entity<ModSuitComponent> ent, ref GetItemActionsEvent args)
    {
        // Only while worn on the suit slot
        if (args.SlotFlags is not { } flags || (flags & ent.Comp.RequiredSlot) == 0)
            return;

        args.AddAction(ent.Comp.ActivateActionEntity);
        args.AddAction(ent.Comp.DeployActionEntity);
    }

    [SubscribeLocalEvent]
    private void OnSuitEquipped(Entity<ModSuitComponent> ent, ref ClothingGotEquippedEvent args)
    {
        // Skipped while applying networked state, since the wearer arrives with that state; an
        // equip outside RequiredSlot never sets a wearer.
        if (_timing.ApplyingState || (args.Clothing.InSlotFlag & ent.Comp.RequiredSlot) == 0)
            return;

        SetWearer(ent, args.Wearer);
    }

    [SubscribeLocalEvent]
    private void OnSuitUnequipped(Entity<ModSuitComponent> ent, ref ClothingGotUnequippedEvent args)
    {
        // Only the recorded wearer taking the suit off counts.
        if (_timing.ApplyingState || ent.Comp.Wearer != args.Wearer)
            return;

        // Shutdown and retraction are skipped during an inventory transfer and when the suit or
        // wearer is being deleted; the wearer is cleared in every case.
        if (!_toggleableClothing.IsInventoryTransferring(args.Wearer) &&
            !TerminatingOrDeleted(ent) &&
            !TerminatingOrDeleted(args.Wearer))
        {
            if (ent.Comp.State != ModSuitState.Inactive)
                ForceDeactivate(ent, silent: true);
            // Retraction is forced, silent and has no user, so the parts come back even though the
            // suit is mid-removal and no access check runs.
            RetractAllParts(ent, args.Wearer);
        }

        SetWearer(ent, null);
    }

    [SubscribeLocalEvent]
    private void OnSuitUnequipAttempt(Entity<ModSuitComponent> ent, ref BeingUnequippedAttemptEvent args)
    {
        // Any state but Inactive, including both transitions, blocks removing the suit and shows
        // the reason to the user.
        if (ent.Comp.State == ModSuitState.Inactive)
            return;

        args.Reason = "modsuit-deactivate-first";
        args.Cancel();
    }

    private void SetWearer(Entity<ModSuitComponent> ent, EntityUid? wearer)
    {
        // The same wearer again is a no-op, so repeated equip events don't re-grant actions.
        if (ent.Comp.Wearer == wearer)
            return;

        var previous = ent.Comp.Wearer;
        if (previous is { } oldWearer)
        {
            // The old wearer loses module actions and the power alert before the new wearer is
            // stored; the alert is not cleared while applying networked state.
            RemoveModuleActions(ent, oldWearer);
            if (!_timing.ApplyingState)
                _alerts.ClearAlert(oldWearer, ent.Comp.PowerAlert);
        }

        ent.Comp.Wearer = wearer;
        // Pending deploy steps belong to the old wearer, so any wearer change drops them.
        ent.Comp.DeployQueue.Clear();
        Dirty(ent);

        if (wearer is { } newWearer)
        {
            GrantModuleActions(ent, newWearer);
            UpdatePowerAlert(ent);
        }

        // One event carrying the old and new wearer, either of which may be null, goes to each
        // installed module in turn.
        var ev = new ModSuitWearerChangedEvent(previous, wearer);
        foreach (var module in ent.Comp.ModulesContainer.ContainedEntities)
        {
            RaiseLocalEvent(module, ref ev);
        }
    }
    #endregion

    #region Actions, access, interfaces
    [SubscribeLocalEvent]
    private void OnActivateAction(Entity<ModSuitComponent> ent, ref ModSuitActivateActionEvent args)
    {
        // Marked handled before acting, so the action is consumed even when the toggle fails.
        if (args.Handled)
            return;
        args.Handled = true;

        TryToggleActivation(ent, args.Performer);
    }

    [SubscribeLocalEvent]
    private void OnDeployAction(Entity<ModSuitComponent> ent, ref ModSuitDeployActionEvent args)
    {
        if (args.Handled)
            return;
        args.Handled = true;

        ToggleAllParts(ent, args.Performer);
    }

    [SubscribeLocalEvent]
    private void OnGetEquipmentVerbs(Entity<ModSuitComponent> ent, ref GetVerbsEvent<EquipmentVerb> args)
    {
        AddEquipmentVerbs(ent, args.User, args.CanComplexInteract, args.Verbs);
    }

    [SubscribeLocalEvent]
    private void OnGetRelayedEquipmentVerbs(Entity<ModSuitComponent> ent,
        ref InventoryRelayedEvent<GetVerbsEvent<EquipmentVerb>> args)
    {
        AddEquipmentVerbs(ent, args.Args.User, args.Args.CanComplexInteract, args.Args.Verbs);
    }

    private void AddEquipmentVerbs(Entity<ModSuitComponent> ent, EntityUid user, bool canComplexInteract,
        SortedSet<EquipmentVerb> verbs)
    {
        // Verbs need complex interaction and a worn suit; an unworn suit offers its interface
        // through the alternative verb below instead.
        if (!canComplexInteract || ent.Comp.Wearer is not { } wearer)
            return;

        // Only the wearer gets the interface verb from this path.
        if (user == wearer)
        {
            verbs.Add(new EquipmentVerb
            {
                Text = Loc.GetString("modsuit-verb-interface"),
                Icon = new SpriteSpecifier.Texture(new ResPath("/Textures/Interface/VerbIcons/settings.svg.192dpi.png")),
                Priority = 6,
                Act = () => _ui.OpenUi(ent.Owner, ModSuitUiKey.Key, user),
            });
        }

        // Another user needs hands and must be within 1.5 units with nothing in the way; the
        // wearer skips both checks.
        if (user != wearer && !HasComp<HandsComponent>(user))
            return;

        if (user != wearer && !_interaction.InRangeUnobstructed(user, wearer, 1.5f))
            return;

        // Any state but Inactive offers deactivate, so the text and icon switch as soon as
        // activation begins.
        var deactivate = ent.Comp.State != ModSuitState.Inactive;

        verbs.Add(new EquipmentVerb
        {
            Text = Loc.GetString(deactivate ? "modsuit-verb-deactivate" : "modsuit-verb-activate"),
            Icon = new SpriteSpecifier.Texture(new ResPath(deactivate
                ? "/Textures/Interface/VerbIcons/unlock.svg.192dpi.png"
                : "/Textures/Interface/VerbIcons/lock.svg.192dpi.png")),
            Priority = 5,
            Act = () =>
            {
                // The wearer toggles directly; anyone else goes through a timed do-after that the
                // wearer is warned about.
                if (user == wearer)
                    TryToggleActivation(ent, user);
                else
                    StartOtherUserToggle(ent, user, wearer);
            },
        });
    }

    #region Get suit inventory toggle options on suit alt click

    [SubscribeLocalEvent]
    private void OnGetAlternativeVerbs(Entity<ModSuitComponent> ent, ref GetVerbsEvent<AlternativeVerb> args)
    {
        // Only for an unworn suit: any user with hands who can reach and complexly interact with
        // it can open the interface.
        if (!args.CanAccess || !args.CanComplexInteract || ent.Comp.Wearer.HasValue || !CanUseInterface(ent, args.User))
            return;

        var user = args.User;
        args.Verbs.Add(new AlternativeVerb
        {
            Text = Loc.GetString("modsuit-verb-interface"),
            Icon = new SpriteSpecifier.Texture(new ResPath("/Textures/Interface/VerbIcons/settings.svg.192dpi.png")),
            Act = () => _ui.OpenUi(ent.Owner, ModSuitUiKey.Key, user),
        });
    }
    #endregion

    /// <summary>
    /// Raises a do after event for a non-wearer user attempting to mess with a suit.
    /// </summary>
    private void StartOtherUserToggle(Entity<ModSuitComponent> ent, EntityUid user, EntityUid wearer)
    {
        // The do-after targets the wearer and its event lands on the suit; damage or movement
        // breaks it, as does the two drifting more than 2 units apart.
        var doAfter = new DoAfterArgs(EntityManager, user, ent.Comp.OtherUserToggleTime,
            new ModSuitToggleDoAfterEvent(), ent, wearer, ent)
        {
            BreakOnDamage = true,
            BreakOnMove = true,
            DistanceThreshold = 2f,
        };

        // The wearer is only warned when the do-after actually started.
        if (!_doAfter.TryStartDoAfter(doAfter))
            return;

        var message = Loc.GetString("strippable-component-alert-owner-interact",
            ("user", Identity.Entity(user, EntityManager)), ("item", ent.Owner));
        _popup.PopupEntity(message, wearer, wearer, PopupType.Large);
    }

    [SubscribeLocalEvent]
    private void OnOtherUserToggleDoAfter(Entity<ModSuitComponent> ent, ref ModSuitToggleDoAfterEvent args)
    {
        // Runs on completion; cancelled or already handled do-afters do nothing, and the toggle
        // still checks access for the user who did it.
        if (args.Cancelled || args.Handled)
            return;

        args.Handled = true;
        TryToggleActivation(ent, args.User);
    }

    [SubscribeLocalEvent]
    private void OnAttemptChangePanel(Entity<ModSuitComponent> ent, ref AttemptChangePanelEvent args)
    {
        // The wires panel can only open or close while Inactive; attempts already cancelled are
        // left alone.
        if (args.Cancelled || ent.Comp.State == ModSuitState.Inactive)
            return;

        if (args.User is { } user)
            _popup.PopupClient(Loc.GetString("modsuit-panel-sealed"), ent, user);

        args.Cancelled = true;
    }

    [SubscribeLocalEvent]
    private void OnInteractUsing(Entity<ModSuitComponent> ent, ref InteractUsingEvent args)
    {
        if (args.Handled)
            return;

        // A held module is always claimed by the suit, even if installation fails, so it never
        // falls through to the core.
        if (HasComp<ModModuleComponent>(args.Used))
        {
            args.Handled = true;
            TryInstallModule(ent, args.Used, args.User);
            return;
        }

        // Everything else used on the chassis goes to the core
        if (GetCore(ent) is { } core)
            RaiseLocalEvent(core, args, false);
    }
    #endregion

    #region Examination and speed

    [SubscribeLocalEvent]
    private void OnExamined(Entity<ModSuitComponent> ent, ref ExaminedEvent args)
    {
        // Details only show within examine detail range: complexity against the theme maximum,
        // charge or a missing core, then each installed module.
        if (!args.IsInDetailsRange)
            return;

        using var group = args.PushGroup(nameof(ModSuitComponent));
        var theme = _proto.Index(ent.Comp.Theme);
        args.PushMarkup(Loc.GetString("modsuit-examine-complexity", ("current", GetComplexity(ent)),
            ("max", theme.ComplexityMax)));

        if (GetBattery(ent) is { } cell)
        {
            // Charge level is a fraction of full; example 0.456 becomes 46 after multiplying by
            // 100 and rounding.
            var percent = (int) MathF.Round(_battery.GetChargeLevel(cell.AsNullable()) * 100f);
            args.PushMarkup(Loc.GetString("modsuit-examine-charge", ("percent", percent)));
        }
        else
        {
            args.PushMarkup(Loc.GetString("modsuit-examine-no-core"));
        }

        foreach (var module in ent.Comp.ModulesContainer.ContainedEntities)
        {
            // Modules that cannot be removed are listed as built in.
            var builtIn = TryComp<ModModuleComponent>(module, out var comp) && !comp.Removable;
            args.PushMarkup(Loc.GetString(builtIn ? "modsuit-examine-module-builtin" : "modsuit-examine-module",
                ("module", module)));
        }
    }

    [SubscribeLocalEvent]
    private void OnSpeedRefresh(Entity<ModSuitComponent> ent, ref InventoryRelayedEvent<RefreshMovementSpeedModifiersEvent> args)
    {
        // Active modules adjust speed first; the unpowered penalty stacks on top while the suit is
        // Active without power.
        RelayToActiveModules(ent, args.Args);

        // Drained battery leaves the suit in movement slowing mode
        if (ent.Comp.State == ModSuitState.Active && !ent.Comp.Powered)
            args.Args.ModifySpeed(ent.Comp.UnpoweredSpeedModifier, ent.Comp.UnpoweredSpeedModifier);
    }

    [SubscribeLocalEvent]
    private void OnDamageModify(Entity<ModSuitComponent> ent, ref InventoryRelayedEvent<DamageModifyEvent> args)
    {
        // Only active modules see incoming damage and can change it.
        RelayToActiveModules(ent, args.Args);
    }

    /// <summary>
    /// Asks the wearer to recompute movement speed, e.g. after a module changes something that influences speed like magboots.
    /// </summary>
    public void RefreshWearerSpeed(Entity<ModSuitComponent> ent)
    {
        RefreshSpeed(ent);
    }

    private void RefreshSpeed(Entity<ModSuitComponent> ent)
    {
        if (ent.Comp.Wearer is { } wearer)
            _movementSpeed.RefreshMovementSpeedModifiers(wearer);
    }

    private bool CanAccessInternals(EntityUid suit)
    {
        // No wires panel means internals are always reachable; otherwise the panel must be open.
        return !HasComp<WiresPanelComponent>(suit) || _wires.IsPanelOpen((suit, null));
    }

    private bool HasOpenPanel(EntityUid suit)
    {
        // Activation is refused while this returns true; a suit without a wires panel never counts
        // as open.
        return HasComp<WiresPanelComponent>(suit) && _wires.IsPanelOpen((suit, null));
    }

    private bool ShouldStep(ModSuitComponent comp)
    {
        // Timers advance on the wearer side so visual feedback and sounds play on their client
        return _net.IsServer || comp.Wearer != null && comp.Wearer == _player.LocalEntity;
    }

    private void PopupFail(Entity<ModSuitComponent> ent, EntityUid? user, string loc)
    {
        // No user means no popup or sound, so calls without a user fail quietly.
        if (user == null)
            return;

        _popup.PopupClient(Loc.GetString(loc), ent, user.Value);
        _audio.PlayPredicted(ent.Comp.FailSound, ent, user.Value);
    }
    #endregion

    #region Modules

    private void SpawnStartingModules(Entity<ModSuitComponent> ent)
    {
        // Only fills an empty modules container, so an already populated suit keeps what it has.
        if (ent.Comp.ModulesContainer.ContainedEntities.Count != 0)
            return;

        var theme = _proto.Index(ent.Comp.Theme);
        var coords = Transform(ent).Coordinates;

        // Inbuilt modules can never be removed
        foreach (var protoId in theme.InbuiltModules.Concat(ent.Comp.InbuiltModules))
        {
            // Inbuilt modules come from the theme first, then the suit's own list, and skip
            // CanInstallModule, so whitelist, complexity and duplicate rules don't apply to them;
            // a spawned entity without ModModuleComponent is deleted.
            var module = PredictedSpawnAttachedTo(protoId, coords);
            if (!TryComp<ModModuleComponent>(module, out var comp))
            {
                PredictedQueueDel(module);
                continue;
            }

            comp.Removable = false;
            Dirty(module, comp);
            InstallModule(ent, (module, comp));
        }

        // Starting modules come after the inbuilt ones, so inbuilt complexity already counts
        // against the limit; they pass every install check except the panel, and a failure is
        // logged and the module deleted.
        foreach (var protoId in ent.Comp.StartingModules)
        {
            var module = PredictedSpawnAttachedTo(protoId, coords);
            if (!TryComp<ModModuleComponent>(module, out var comp) ||
                !CanInstallModule(ent, (module, comp), out _, true))
            {
                Log.Warning($"Starting module {protoId} could not be installed into {ToPrettyString(ent)}");
                PredictedQueueDel(module);
                continue;
            }

            InstallModule(ent, (module, comp));
        }
    }

    /// <summary>
    /// Total complexity for the currently installed modules.
    /// </summary>
    public int GetComplexity(Entity<ModSuitComponent> ent)
    {
        // Example: modules of complexity 3, 2 and 4 total 9; contained entities without
        // ModModuleComponent add nothing.
        var total = 0;
        foreach (var module in ent.Comp.ModulesContainer.ContainedEntities)
        {
            if (TryComp<ModModuleComponent>(module, out var comp))
                total += comp.Complexity;
        }

        return total;
    }

    /// <summary>
    /// Checks whether a module may be installed right now. The reason is a locale id.
    /// </summary>
    public bool CanInstallModule(Entity<ModSuitComponent> ent, Entity<ModModuleComponent> module,
        out string? reason, bool ignorePanel = false)
    {
        // Checks run in a fixed order and report the first that fails: state, panel, theme
        // whitelist and blacklist, complexity, required parts, then duplicates and
        // incompatibility.
        reason = null;
        if (ent.Comp.State != ModSuitState.Inactive)
        {
            reason = "modsuit-deactivate-first";
            return false;
        }

        if (!ignorePanel && !CanAccessInternals(ent))
        {
            reason = "modsuit-open-panel-first";
            return false;
        }

        var theme = _proto.Index(ent.Comp.Theme);
        if (_whitelist.IsWhitelistFail(theme.AllowedModules, module) ||
            _whitelist.IsWhitelistPass(theme.BlacklistedModules, module))
        {
            reason = "modsuit-module-not-allowed";
            return false;
        }

        // Reaching the maximum exactly is allowed: with 8 installed and a maximum of 10, a module
        // of 2 fits and one of 3 does not.
        if (GetComplexity(ent) + module.Comp.Complexity > theme.ComplexityMax)
        {
            reason = "modsuit-module-too-complex";
            return false;
        }

        // Every part slot the module lists must exist on this suit.
        foreach (var required in module.Comp.RequiredParts)
        {
            if (!ent.Comp.PartEntities.ContainsKey(required))
            {
                reason = "modsuit-module-missing-part";
                return false;
            }
        }

        // No two modules of the same prototype
        var protoId = MetaData(module).EntityPrototype?.ID;
        // A module with no prototype skips the duplicate check; incompatibility is checked both
        // ways, against the new module's list and each installed module's list.
        foreach (var installed in ent.Comp.ModulesContainer.ContainedEntities)
        {
            if (protoId != null && MetaData(installed).EntityPrototype?.ID == protoId)
            {
                reason = "modsuit-module-duplicate";
                return false;
            }
            if (_whitelist.IsWhitelistPass(module.Comp.Incompatible, installed))
            {
                reason = "modsuit-module-incompatible";
                return false;
            }
            if (TryComp<ModModuleComponent>(installed, out var existing) &&
                _whitelist.IsWhitelistPass(existing.Incompatible, module))
            {
                reason = "modsuit-module-incompatible";
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Tries to install a module the user is holding.
    /// </summary>
    public bool TryInstallModule(Entity<ModSuitComponent> ent, EntityUid moduleUid, EntityUid? user)
    {
        if (!TryComp<ModModuleComponent>(moduleUid, out var module))
            return false;

        // Access is only checked when a user is given, so calls without one skip it.
        if (user != null && !CanAccess(ent, user.Value))
            return false;

        var moduleEnt = (moduleUid, module);
        if (!CanInstallModule(ent, moduleEnt, out var reason))
        {
            // CanInstallModule sets a reason on every failure it returns, and that locale id
            // becomes the popup text.
            if (reason != null)
                PopupFail(ent, user, reason);
            return false;
        }

        if (!InstallModule(ent, moduleEnt))
            return false;

        if (user != null)
        {
            _popup.PopupClient(Loc.GetString("modsuit-module-installed", ("module", moduleUid)),
                ent, user.Value);
            _audio.PlayPredicted(ent.Comp.ModuleInsertSound, ent, user.Value);
        }

        return true;
    }

    private bool InstallModule(Entity<ModSuitComponent> ent, Entity<ModModuleComponent> module)
    {
        // Nothing changes if the container refuses the module.
        if (!_container.Insert(module.Owner, ent.Comp.ModulesContainer))
            return false;

        // This back-reference is how TryGetModuleSuit and TryUseModule find the suit from the
        // module.
        module.Comp.Suit = ent;
        Dirty(module);

        // The action entity is ensured before the installed event, and it is granted only if
        // someone is wearing the suit.
        EnsureModuleAction(module);
        var ev = new ModModuleInstalledEvent(ent);
        RaiseLocalEvent(module, ref ev);

        if (ent.Comp.Wearer is { } wearer)
            GrantModuleAction(module, wearer);

        // A passive module turns on at once when it may run while inactive, or when the suit is
        // already Active and powered.
        if (module.Comp.Type == ModModuleType.Passive && ShouldPassiveBeActive(ent, module.Comp))
            SetModuleActive(ent, module, true);

        RefreshDrain(ent);
        Dirty(ent);
        return true;
    }

    /// <summary>
    /// Tries to remove a module into the user's hand.
    /// </summary>
    public bool TryRemoveModule(Entity<ModSuitComponent> ent, EntityUid moduleUid, EntityUid? user)
    {
        // Only modules actually inside this suit's modules container can be removed.
        if (!TryComp<ModModuleComponent>(moduleUid, out var module) ||
            !ent.Comp.ModulesContainer.Contains(moduleUid))
        {
            return false;
        }

        if (user != null && !CanAccess(ent, user.Value))
            return false;

        // Failure order: not removable, suit not Inactive, then panel closed.
        if (!module.Removable)
        {
            PopupFail(ent, user, "modsuit-module-not-removable");
            return false;
        }

        if (ent.Comp.State != ModSuitState.Inactive)
        {
            PopupFail(ent, user, "modsuit-deactivate-first");
            return false;
        }

        if (!CanAccessInternals(ent))
        {
            PopupFail(ent, user, "modsuit-open-panel-first");
            return false;
        }

        var moduleEnt = (moduleUid, module);

        // The module is switched off and its action taken from the wearer while it is still
        // installed, so its deactivation event still names this suit.
        if (module.Active)
            SetModuleActive(ent, moduleEnt, false);

        if (ent.Comp.Wearer is { } wearer)
            RemoveModuleAction(moduleEnt, wearer);

        _container.Remove(moduleUid, ent.Comp.ModulesContainer);
        module.Suit = null;
        Dirty(moduleUid, module);

        var ev = new ModModuleRemovedEvent(ent);
        RaiseLocalEvent(moduleUid, ref ev);

        if (user != null)
        {
            // With a user it goes to their hands or drops; without one it stays wherever container
            // removal left it.
            _hands.PickupOrDrop(user.Value, moduleUid);
            _audio.PlayPredicted(ent.Comp.ModuleRemoveSound, ent, user.Value);
        }

        RefreshDrain(ent);
        Dirty(ent);
        return true;
    }

    private bool ShouldPassiveBeActive(Entity<ModSuitComponent> ent, ModModuleComponent module)
    {
        // Example: a passive module with the Inactive flag runs whenever installed; one without it
        // needs the suit Active and Powered.
        if ((module.AllowFlags & ModModuleAllowFlags.Inactive) != 0)
            return true;

        return ent.Comp.State == ModSuitState.Active && ent.Comp.Powered;
    }

    private void ActivatePassiveModules(Entity<ModSuitComponent> ent)
    {
        // Iterates a snapshot of the container so activation handlers run against a fixed list.
        var modules = ent.Comp.ModulesContainer.ContainedEntities.ToArray();
        foreach (var module in modules)
        {
            if (TryComp<ModModuleComponent>(module, out var comp) &&
                comp.Type == ModModuleType.Passive &&
                !comp.Active &&
                ShouldPassiveBeActive(ent, comp))
            {
                SetModuleActive(ent, (module, comp), true);
            }
        }
    }

    private void DeactivateAllModules(Entity<ModSuitComponent> ent, bool powerLoss)
    {
        var modules = ent.Comp.ModulesContainer.ContainedEntities.ToArray();
        foreach (var module in modules)
        {
            // Modules already off are skipped. Example: an active module with the Inactive flag,
            // IdlePower 0 and ActivePower 2 survives StartDeactivation but goes off on power loss;
            // with both powers at 0 it survives both.
            if (!TryComp<ModModuleComponent>(module, out var comp) || !comp.Active)
                continue;

            // Modules allowed while inactive stay on, unless power is lost and they cost power
            if ((comp.AllowFlags & ModModuleAllowFlags.Inactive) != 0 &&
                (!powerLoss || comp.IdlePower <= 0f && comp.ActivePower <= 0f))
            {
                continue;
            }

            SetModuleActive(ent, (module, comp), false);
        }
    }

    /// <summary>
    /// Presses a usable module's button.
    /// </summary>
    public bool TryUseModule(EntityUid moduleUid, EntityUid user)
    {
        // Finds the suit through the module's back-reference; an uninstalled module does nothing.
        if (!TryComp<ModModuleComponent>(moduleUid, out var module) ||
            module.Suit is not { } suitUid ||
            !TryComp<ModSuitComponent>(suitUid, out var suitComp))
        {
            return false;
        }

        var suit = (suitUid, suitComp);
        var moduleEnt = (moduleUid, module);

        if (!CanAccess(suit, user))
            return false;

        // Passive modules can't be pressed, Usable ones fire once, and every other type toggles.
        switch (module.Type)
        {
            case ModModuleType.Passive:
                return false;
            case ModModuleType.Usable:
            {
                if (!CanUseModule(suit, moduleEnt, user))
                    return false;

                // A usable module only costs charge and cooldown when some handler marks the event
                // handled.
                var ev = new ModModuleUsedEvent(suitUid, user);
                RaiseLocalEvent(moduleUid, ref ev);
                if (!ev.Handled)
                    return false;

                TryUseCharge(suit, module.UsePower);
                StartCooldown(moduleEnt);
                return true;
            }
            default:
            {
                // A second press on an active toggle deactivates it regardless of restrictions
                if (module.Active)
                {
                    SetModuleActive(suit, moduleEnt, false);
                    return true;
                }

                if (!CanUseModule(suit, moduleEnt, user))
                    return false;

                // Module logic may cancel activation and give a locale reason, which is shown as a
                // failure popup.
                var attempt = new ModModuleActivateAttemptEvent(suitUid, user);
                RaiseLocalEvent(moduleUid, ref attempt);
                if (attempt.Cancelled)
                {
                    if (attempt.Reason != null)
                        PopupFail(suit, user, attempt.Reason);
                    return false;
                }

                // Only one Active-type module can be on, so any other on module of that type is
                // switched off first.
                if (module.Type == ModModuleType.Active)
                    DeselectActiveModules(suit, moduleUid);

                // The one-off UsePower is drawn and the cooldown started before the module turns
                // on; its running cost comes from ActivePower through RefreshDrain.
                TryUseCharge(suit, module.UsePower);
                StartCooldown(moduleEnt);
                SetModuleActive(suit, moduleEnt, true);
                return true;
            }
        }
    }

    private bool CanUseModule(Entity<ModSuitComponent> suit, Entity<ModModuleComponent> module, EntityUid user)
    {
        var flags = module.Comp.AllowFlags;
        // Each flag waives one rule: Unworn lets non-wearers use it, Inactive lets it run on a
        // suit that is not Active, and Incapacitated skips the interaction check, which fails
        // without a popup.
        if ((flags & ModModuleAllowFlags.Unworn) == 0 && suit.Comp.Wearer != user)
        {
            PopupFail(suit, user, "modsuit-module-not-worn");
            return false;
        }

        if ((flags & ModModuleAllowFlags.Inactive) == 0 && suit.Comp.State != ModSuitState.Active)
        {
            PopupFail(suit, user, "modsuit-module-suit-inactive");
            return false;
        }

        if ((flags & ModModuleAllowFlags.Incapacitated) == 0 && !_actionBlocker.CanInteract(user, null))
            return false;

        if (_timing.CurTime < module.Comp.NextUse)
        {
            PopupFail(suit, user, "modsuit-module-cooldown");
            return false;
        }

        // Power is needed only when the module costs something to use or to keep on. Example:
        // UsePower 0 with ActivePower 5 still needs Powered set, while its HasCharge check for 0
        // passes with any battery.
        if ((module.Comp.UsePower > 0f || module.Comp.ActivePower > 0f) &&
            (!suit.Comp.Powered || !HasCharge(suit, module.Comp.UsePower)))
        {
            PopupFail(suit, user, "modsuit-no-power");
            return false;
        }

        return true;
    }

    private void StartCooldown(Entity<ModModuleComponent> module)
    {
        // Zero or negative cooldown leaves NextUse untouched, so the module can be used again at
        // once.
        if (module.Comp.Cooldown <= TimeSpan.Zero)
            return;

        module.Comp.NextUse = _timing.CurTime + module.Comp.Cooldown;
        Dirty(module);

        // The action gets the same cooldown so the HUD shows it.
        if (module.Comp.ActionEntity is { } action)
            _actions.SetCooldown(action, module.Comp.Cooldown);
    }

    private void DeselectActiveModules(Entity<ModSuitComponent> suit, EntityUid except)
    {
        var modules = suit.Comp.ModulesContainer.ContainedEntities.ToArray();
        foreach (var module in modules)
        {
            if (module != except &&
                TryComp<ModModuleComponent>(module, out var comp) &&
                comp.Type == ModModuleType.Active &&
                comp.Active)
            {
                SetModuleActive(suit, (module, comp), false);
            }
        }
    }

    /// <summary>
    /// Switches a passive or active module on or off, draining or restoring battery drain accordingly.
    /// </summary>
    public void SetModuleActive(Entity<ModSuitComponent> suit, Entity<ModModuleComponent> module, bool active)
    {
        // The same state does nothing, so no events are raised and the drain is not touched.
        if (module.Comp.Active == active)
            return;

        module.Comp.Active = active;
        Dirty(module);

        if (module.Comp.ActionEntity is { } action)
            _actions.SetToggled(action, active);

        RaiseUpdated(suit);

        if (active)
        {
            // The wearer in the event is null when the suit is not worn.
            var ev = new ModModuleActivatedEvent(suit, suit.Comp.Wearer);
            RaiseLocalEvent(module, ref ev);
        }
        else
        {
            var ev = new ModModuleDeactivatedEvent(suit, suit.Comp.Wearer);
            RaiseLocalEvent(module, ref ev);
        }

        // Drain is recomputed because ActivePower only counts for modules that are on.
        RefreshDrain(suit);
    }

    /// <summary>
    /// Raises <see cref="ModSuitAccessAttemptEvent"/> on every module. Modules can cancel this to stop users
    /// from interacting with the suit at all without full access.
    /// </summary>
    public bool CanAccess(Entity<ModSuitComponent> suit, EntityUid user)
    {
        // One event is raised on the modules in container order; the first module that cancels
        // stops the loop and the user sees access denied. A suit with no modules always allows
        // access.
        var ev = new ModSuitAccessAttemptEvent(user);
        foreach (var module in suit.Comp.ModulesContainer.ContainedEntities)
        {
            RaiseLocalEvent(module, ref ev);
            if (ev.Cancelled)
            {
                PopupFail(suit, user, "modsuit-access-denied");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Consumes cooldown and charge as if the module's button was pressed.
    /// </summary>
    public bool TryStartModuleUse(EntityUid moduleUid, EntityUid user)
    {
        if (!TryComp<ModModuleComponent>(moduleUid, out var module) ||
            !TryGetModuleSuit(moduleUid, out var suit))
        {
            return false;
        }

        var moduleEnt = (moduleUid, module);

        // Same checks as pressing the button, but the module's Active state is left alone; it only
        // draws UsePower and starts the cooldown.
        if (!CanAccess(suit, user) || !CanUseModule(suit, moduleEnt, user))
            return false;

        TryUseCharge(suit, module.UsePower);
        StartCooldown(moduleEnt);
        return true;
    }

    /// <summary>
    /// Raises an event on all active modules, e.g. for movement speed or incoming damage modification.
    /// </summary>
    public void RelayToActiveModules(Entity<ModSuitComponent> suit, object ev)
    {
        foreach (var module in suit.Comp.ModulesContainer.ContainedEntities)
        {
            // Modules that are off never see relayed events.
            if (TryComp<ModModuleComponent>(module, out var comp) && comp.Active)
                RaiseLocalEvent(module, ev);
        }
    }

    /// <summary>
    /// Gets the suit a module is installed in.
    /// </summary>
    public bool TryGetModuleSuit(EntityUid moduleUid, out Entity<ModSuitComponent> suit)
    {
        suit = default;
        if (!TryComp<ModModuleComponent>(moduleUid, out var module) ||
            module.Suit is not { } suitUid ||
            !TryComp<ModSuitComponent>(suitUid, out var suitComp))
        {
            return false;
        }

        suit = (suitUid, suitComp);
        return true;
    }

    /// <summary>
    /// Gets the suit's part for a slot, if it has one.
    /// </summary>
    public EntityUid? GetPart(Entity<ModSuitComponent> suit, string slot)
    {
        if (!suit.Comp.PartEntities.TryGetValue(slot, out var part))
            return null;

        return part;
    }

    #endregion Modules

    #region Module actions

    /// <summary>
    /// Routes a module's module action press to its logic.
    /// </summary>
    [SubscribeLocalEvent]
    private void OnModuleAction(Entity<ModModuleComponent> ent, ref ModModuleActionEvent args)
    {
        if (args.Handled)
            return;
        // Marked handled before use, so the action is consumed even when the use is refused.
        args.Handled = true;

        TryUseModule(ent, args.Performer);
    }

    private void GrantModuleActions(Entity<ModSuitComponent> ent, EntityUid wearer)
    {
        foreach (var module in ent.Comp.ModulesContainer.ContainedEntities)
        {
            if (TryComp<ModModuleComponent>(module, out var comp))
                GrantModuleAction((module, comp), wearer);
        }
    }

    private void RemoveModuleActions(Entity<ModSuitComponent> ent, EntityUid wearer)
    {
        foreach (var module in ent.Comp.ModulesContainer.ContainedEntities)
        {
            if (TryComp<ModModuleComponent>(module, out var comp))
                RemoveModuleAction((module, comp), wearer);
        }
    }

    [SubscribeLocalEvent]
    private void OnModuleMapInit(Entity<ModModuleComponent> ent, ref MapInitEvent args)
    {
        EnsureModuleAction(ent);
    }

    /// <summary>
    /// Creates the module's action entity so it can be granted later.
    /// Does nothing for passive modules or modules without an action.
    /// </summary>
    private void EnsureModuleAction(Entity<ModModuleComponent> module)
    {
        // Passive modules and ones without an action id get no action; an existing action entity
        // is kept as it is.
        if (module.Comp.Type == ModModuleType.Passive || module.Comp.Action is not { } actionId)
            return;

        if (module.Comp.ActionEntity != null ||
            !_actionContainer.EnsureAction(module.Owner, ref module.Comp.ActionEntity, actionId))
        {
            return;
        }

        // The action takes the module's name, description and icon, so each module's button looks
        // like that module.
        var action = module.Comp.ActionEntity.Value;
        _metaData.SetEntityName(action, Name(module));
        _metaData.SetEntityDescription(action, Description(module));
        _actions.SetEntityIcon(action, module.Owner);
        Dirty(module);
    }

    /// <summary>
    /// Adds a pinned module's action to the wearer if missing.
    /// </summary>
    private void GrantModuleAction(Entity<ModModuleComponent> module, EntityUid wearer)
    {
        // Only pinned, non-passive modules put an action on the wearer, and never while applying
        // networked state.
        if (_timing.ApplyingState || module.Comp.Type == ModModuleType.Passive || !module.Comp.Pinned)
            return;

        // A missing action, or one already attached to this wearer, means nothing to do; on grant
        // the toggled look is synced to the module's Active state.
        if (_actions.GetAction(module.Comp.ActionEntity, false) is not { } action ||
            action.Comp.AttachedEntity == wearer)
        {
            return;
        }

        _actions.AddAction(wearer, action.Owner, module.Owner);
        _actions.SetToggled(action.AsNullable(), module.Comp.Active);
    }

    private void RemoveModuleAction(Entity<ModModuleComponent> module, EntityUid wearer)
    {
        // Only removes an action attached to this exact wearer.
        if (_timing.ApplyingState ||
            _actions.GetAction(module.Comp.ActionEntity, false) is not { } action ||
            action.Comp.AttachedEntity != wearer)
        {
            return;
        }

        _actions.RemoveProvidedAction(wearer, module, action);
    }

    /// <summary>
    /// Toggles whether a module's action is pinned to the HUD.
    /// </summary>
    public void TogglePinned(Entity<ModSuitComponent> suit, Entity<ModModuleComponent> module)
    {
        // Pin state flips even on an unworn suit and takes effect when GrantModuleActions runs for
        // the next wearer.
        module.Comp.Pinned = !module.Comp.Pinned;
        Dirty(module);
        RaiseUpdated(suit);

        if (suit.Comp.Wearer is not { } wearer)
            return;

        if (module.Comp.Pinned)
            GrantModuleAction(module, wearer);
        else
            RemoveModuleAction(module, wearer);
    }
    #endregion

    #region Parts
    private void SpawnParts(Entity<ModSuitComponent> ent)
    {
        // Only spawns into an empty parts container. Each spawned part gets ModPartComponent if
        // missing, its suit and slot, and a PartEntities entry; a part that fails to spawn leaves
        // its slot without an entry.
        if (ent.Comp.PartsContainer.ContainedEntities.Count != 0)
            return;

        foreach (var (slot, proto) in ent.Comp.Parts)
        {
            if (PredictedTrySpawnInContainer(proto, ent, ent.Comp.PartsContainerId, out var partUid))
            {
                var comp = EnsureComp<ModPartComponent>(partUid.Value);
                comp.Suit = ent;
                comp.Slot = slot;
                Dirty(partUid.Value, comp);
                ent.Comp.PartEntities[slot] = partUid.Value;
            }
        }
    }

    /// <summary>
    /// True when the part for the slot is out of the suit body.
    /// </summary>
    public bool IsPartDeployed(Entity<ModSuitComponent> ent, string slot)
    {
        // A slot with no part is never deployed; a part counts as deployed as soon as it leaves
        // the parts container, worn or not.
        return ent.Comp.PartEntities.TryGetValue(slot, out var partUid) &&
               !ent.Comp.PartsContainer.Contains(partUid);
    }

    /// <summary>
    /// True when every part is worn by the wearer.
    /// </summary>
    public bool AllPartsDeployed(Entity<ModSuitComponent> ent)
    {
        // Without a wearer nothing counts as worn; a suit with no parts and a wearer passes, as
        // the loop has nothing to check.
        if (ent.Comp.Wearer is not { } wearer)
            return false;

        foreach (var (slot, partUid) in ent.Comp.PartEntities)
        {
            if (!_inventory.TryGetSlotEntity(wearer, slot, out var equipped) || equipped != partUid)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Queues deploying all parts or retracting them all into the suit body.
    /// </summary>
    public void ToggleAllParts(Entity<ModSuitComponent> ent, EntityUid user)
    {
        // Ignored without a wearer, while a queue is still running, or without access; any state
        // but Inactive shows a failure.
        if (ent.Comp.Wearer == null || ent.Comp.DeployQueue.Count > 0 || !CanAccess(ent, user))
            return;

        if (ent.Comp.State != ModSuitState.Inactive)
        {
            PopupFail(ent, user, "modsuit-deactivate-first");
            return;
        }

        // Retract when everything is out, deploy otherwise
        var retract = true;
        // Example: with head, gloves and boots and only boots still stored, retract is false and
        // the queue is just boots; with all three out, retract is true and all three go back in
        // reverse key order.
        foreach (var slot in ent.Comp.PartEntities.Keys)
        {
            if (!IsPartDeployed(ent, slot))
                retract = false;
        }

        var queue = new List<string>();
        foreach (var slot in ent.Comp.PartEntities.Keys)
        {
            if (IsPartDeployed(ent, slot) == retract)
                queue.Add(slot);
        }

        if (retract)
            queue.Reverse();

        ent.Comp.DeployQueue = queue;
        ent.Comp.DeployQueueRetracting = retract;
        // The first step is due immediately; later steps wait DeployStepTime.
        ent.Comp.NextDeployStep = _timing.CurTime;
        Dirty(ent);
        RaiseUpdated(ent);
    }

    private void UpdateDeployQueues()
    {
        var now = _timing.CurTime;
        var query = EntityQueryEnumerator<ModSuitComponent>();
        while (query.MoveNext(out var uid, out var comp))
        {
            // One slot per suit per tick, only when due and when this side should step the suit.
            if (comp.DeployQueue.Count == 0 || now < comp.NextDeployStep || !ShouldStep(comp))
                continue;

            var ent = (uid, comp);

            // A lost wearer, or a suit that left Inactive, cancels the rest of the queue.
            if (comp.Wearer is not { } wearer || comp.State != ModSuitState.Inactive)
            {
                comp.DeployQueue.Clear();
                Dirty(uid, comp);
                continue;
            }

            var slot = comp.DeployQueue[0];
            comp.DeployQueue.RemoveAt(0);

            var success = comp.DeployQueueRetracting
                ? TryRetractPart(ent, slot, wearer)
                : TryDeployPart(ent, slot, wearer);

            // One failed part drops the rest of the queue; only failed deploys get a popup, failed
            // retractions stay quiet.
            if (!success)
            {
                comp.DeployQueue.Clear();
                if (!comp.DeployQueueRetracting)
                    _popup.PopupClient(Loc.GetString("modsuit-deploy-failed"), wearer, wearer);
            }

            // The next step is scheduled even after a failure; it only matters once a new queue is
            // set.
            comp.NextDeployStep = now + comp.DeployStepTime;
            Dirty(uid, comp);
            RaiseUpdated(uid);
        }
    }

    /// <summary>
    /// Toggles a single part.
    /// </summary>
    public void TogglePart(Entity<ModSuitComponent> ent, string slot, EntityUid user)
    {
        // Acts on one part at once, without the queue; the deploy and retract calls enforce the
        // Inactive state themselves.
        if (!CanAccess(ent, user))
            return;

        if (IsPartDeployed(ent, slot))
            TryRetractPart(ent, slot, user);
        else
            TryDeployPart(ent, slot, user);
    }

    /// <summary>
    /// Wears a stored part, stashing the previously worn item in the part's storage.
    /// </summary>
    public bool TryDeployPart(Entity<ModSuitComponent> ent, string slot, EntityUid? user, bool silent = false)
    {
        // Needs a wearer, a part for the slot, and that part still inside the suit body.
        if (ent.Comp.Wearer is not { } wearer ||
            !ent.Comp.PartEntities.TryGetValue(slot, out var partUid) ||
            !ent.Comp.PartsContainer.Contains(partUid) ||
            !TryComp<ModPartComponent>(partUid, out var part))
        {
            return false;
        }

        if (ent.Comp.State != ModSuitState.Inactive)
        {
            PopupFail(ent, user, "modsuit-deactivate-first");
            return false;
        }

        // Every part must fit the wearer's slots, not just this one, so a body that can't take the
        // full set gets none of it.
        if (!CanFitWearer(ent, wearer))
        {
            if (!silent)
                PopupFail(ent, user, "modsuit-wearer-incompatible");
            return false;
        }

        // Suit storage depends on the outer clothing slot, so take it off first
        var stashedSuitStorage = StashSuitStorage(wearer, slot);

        // Any existing gear moves into the part's stored container first
        if (_inventory.TryGetSlotEntity(wearer, slot, out var existing))
        {
            // The part's stored slot holds one item, so a leftover stored item blocks the deploy;
            // the same failure covers an unequip or insert that does not go through.
            if (part.StoredContainer.ContainedEntity != null ||
                !_inventory.TryUnequip(wearer, wearer, slot,
                    out var unequipped, silent: true, predicted: true) ||
                !_container.Insert(unequipped.Value, part.StoredContainer))
            {
                RestoreSuitStorage(wearer, stashedSuitStorage);
                if (user != null && !silent)
                    _popup.PopupClient(Loc.GetString("modsuit-part-slot-occupied", ("item", existing.Value)),
                        ent, user.Value);
                return false;
            }
        }

        // The part is marked as moving only for the duration of the forced equip call.
        _movingParts.Add(partUid);
        var success = _inventory.TryEquip(wearer, wearer, partUid, slot,
            silent: silent, force: true, predicted: true);
        _movingParts.Remove(partUid);

        // On failure, the displaced item and the suit storage item are put back on where possible,
        // otherwise to hands or the floor.
        if (!success)
        {
            RestoreStoredClothing((partUid, part), wearer, slot);
            RestoreSuitStorage(wearer, stashedSuitStorage);
            return false;
        }

        // Suit storage is returned on success too, once the part occupies the slot.
        RestoreSuitStorage(wearer, stashedSuitStorage);
        Dirty(ent);
        return true;
    }

    /// <summary>
    /// Checks that every part fits the wearer's body slots.
    /// </summary>
    public bool CanFitWearer(Entity<ModSuitComponent> ent, EntityUid wearer)
    {
        foreach (var (slot, partUid) in ent.Comp.PartEntities)
        {
            // A wearer missing any part's slot can't wear the suit; whitelist and blacklist only
            // apply to slots marked StrictWhitelist.
            if (!_inventory.TryGetSlot(wearer, slot, out var definition))
                return false;

            if (definition.StrictWhitelist &&
                (_whitelist.IsWhitelistFail(definition.Whitelist, partUid) ||
                 _whitelist.IsWhitelistPass(definition.Blacklist, partUid)))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Gets the part off the wearer back into the suit interior, putting the previously worn item back on.
    /// </summary>
    public bool TryRetractPart(Entity<ModSuitComponent> ent, string slot, EntityUid? user, bool force = false,
        bool silent = false)
    {
        // Only a part that exists for the slot and is outside the suit body can retract.
        if (!ent.Comp.PartEntities.TryGetValue(slot, out var partUid) ||
            ent.Comp.PartsContainer.Contains(partUid) ||
            !TryComp<ModPartComponent>(partUid, out var part))
        {
            return false;
        }

        // Forced from a state change, e.g. while the suit is taken off
        if (!force && ent.Comp.State != ModSuitState.Inactive)
        {
            PopupFail(ent, user, "modsuit-deactivate-first");
            return false;
        }

        // Unseal the part before it goes back in
        if (part.Sealed)
            SetPartSealed((partUid, part), ent, sealing: false, silent: true);

        // Also works with no wearer, in which case there is no suit storage to stash.
        var wearer = ent.Comp.Wearer;
        var stashedSuitStorage = wearer != null ? StashSuitStorage(wearer.Value, slot) : null;

        _movingParts.Add(partUid);
        // Only unequips when the part is actually in the wearer's slot; a part lying elsewhere is
        // just pulled into the container.
        if (wearer != null && _inventory.TryGetSlotEntity(wearer.Value, slot, out var equipped) && equipped == partUid)
        {
            _inventory.TryUnequip(wearer.Value, wearer.Value, slot, silent: silent, force: true,
                predicted: true);
        }

        // Being back in the parts container is what makes IsPartDeployed report the part as
        // retracted.
        _container.Insert(partUid, ent.Comp.PartsContainer);
        _movingParts.Remove(partUid);

        if (wearer != null)
        {
            RestoreStoredClothing((partUid, part), wearer.Value, slot);
            RestoreSuitStorage(wearer.Value, stashedSuitStorage);
        }
        else
        {
            // Nothing sensible to give the clothing back to without a wearer
            DropStoredClothing((partUid, part));
        }

        Dirty(ent);
        return true;
    }

    /// <summary>
    /// Mirrors the source suit's part deployment and activation state onto another suit.
    /// </summary>
    public void CopyDeployState(Entity<ModSuitComponent> source, Entity<ModSuitComponent> target)
    {
        // Both suits must resolve; the target deploys the same slots onto its own wearer without
        // feedback, then skips stepped sealing if the source is Active.
        if (!Resolve(source, ref source.Comp, false) || !Resolve(target, ref target.Comp, false))
            return;

        var copy = (target.Owner, target.Comp);
        foreach (var slot in source.Comp.PartEntities.Keys)
        {
            if (IsPartDeployed((source.Owner, source.Comp), slot))
                TryDeployPart(copy, slot, null, silent: true);
        }

        // ForceActivate does nothing unless every target part ended up in its wearer's slot.
        if (source.Comp.State == ModSuitState.Active)
            ForceActivate(copy);
    }

    private void RetractAllParts(Entity<ModSuitComponent> ent, EntityUid? wearer)
    {
        foreach (var slot in ent.Comp.PartEntities.Keys)
        {
            // Each part is forced back without feedback or a user, whatever the state and access.
            TryRetractPart(ent, slot, null, force: true, silent: true);
        }
    }

    /// <summary>
    /// Puts previously worn clothing back on the wearer.
    /// </summary>
    private void RestoreStoredClothing(Entity<ModPartComponent> part, EntityUid wearer, string slot)
    {
        // Empty storage means nothing was displaced when the part went on.
        if (part.Comp.StoredContainer.ContainedEntity is not { } stored)
            return;

        _container.Remove(stored, part.Comp.StoredContainer);
        // If the slot won't take it back, it goes to the wearer's hands or drops.
        if (!_inventory.TryEquip(wearer, wearer, stored, slot, silent: true,
                force: true, predicted: true))
        {
            _hands.PickupOrDrop(wearer, stored);
        }
    }

    /// <summary>
    /// Takes whatever sits in a wearer's suitstorage slot off so a replacement for the slot it uses can equip.
    /// </summary>
    private EntityUid? StashSuitStorage(EntityUid wearer, string slot)
    {
        // The suit storage item conflicts with changing anything in outer clothing
        if (slot != OuterClothingSlot ||
            !_inventory.TryGetSlotEntity(wearer, SuitStorageSlot, out var stored) ||
            !_inventory.TryUnequip(wearer, wearer, SuitStorageSlot, silent: true, force: true, predicted: true))
        {
            return null;
        }

        // Returns the removed item so RestoreSuitStorage can put it back; null when the slot isn't
        // outerClothing, suit storage is empty or the unequip fails.
        return stored;
    }

    private void RestoreSuitStorage(EntityUid wearer, EntityUid? item)
    {
        // Deleted items are skipped. This equip is not forced, so if suit storage won't accept the
        // item it goes to hands or drops.
        if (item is not { } stored || TerminatingOrDeleted(stored))
            return;

        if (!_inventory.TryEquip(wearer, wearer, stored, SuitStorageSlot, silent: true,
                predicted: true))
        {
            _hands.PickupOrDrop(wearer, stored);
        }
    }

    /// <summary>
    /// Drops whatever clothing the part has stored.
    /// </summary>
    private void DropStoredClothing(Entity<ModPartComponent> part)
    {
        if (part.Comp.StoredContainer.ContainedEntity is { } stored)
            _container.Remove(stored, part.Comp.StoredContainer);
    }

    [SubscribeLocalEvent]
    private void OnPartUnequipAttempt(Entity<ModPartComponent> ent, ref BeingUnequippedAttemptEvent args)
    {
        // Parts are retracted into the suit body, never carried around as gear
        if (_movingParts.Contains(ent))
            return;

        // The reason tells the user to unseal first, or to retract the part through the suit
        // instead.
        args.Reason = ent.Comp.Sealed ? "modsuit-part-sealed" : "modsuit-part-retract-instead";
        args.Cancel();
    }

    [SubscribeLocalEvent]
    private void OnPartGotUnequipped(Entity<ModPartComponent> ent, ref GotUnequippedEvent args)
    {
        // Ignores networked state, this system's own moves, inventory transfers and deletions, so
        // only a part pulled off by other means gets past here.
        if (_timing.ApplyingState ||
            _movingParts.Contains(ent) ||
            _toggleableClothing.IsInventoryTransferring(args.Equipee) ||
            TerminatingOrDeleted(ent) ||
            TerminatingOrDeleted(args.Equipee))
        {
            return;
        }

        if (ent.Comp.Suit is not { } suitUid ||
            TerminatingOrDeleted(suitUid) ||
            !TryComp<ModSuitComponent>(suitUid, out var suitComp))
        {
            return;
        }

        var suit = (suitUid, suitComp);

        // Pulling a part off a suit that is sealing, sealed or unsealing breaks the whole seal
        // with a warning.
        if (suitComp.State != ModSuitState.Inactive)
            BreakSeal(suit);

        if (ent.Comp.Sealed)
            SetPartSealed(ent, suit, sealing: false, silent: true);

        // The part was taken off by other means, so put it back into the suit
        _container.Insert(ent.Owner, suitComp.PartsContainer);
        // The slot stored at spawn tells where the displaced item goes back on.
        RestoreStoredClothing(ent, args.Equipee, ent.Comp.Slot);
        Dirty(suitUid, suitComp);
    }
    #endregion

    #region Power

    public EntityUid? GetCore(Entity<ModSuitComponent> ent)
    {
        // The core is whatever sits in the core item slot, or null when it is empty.
        return _itemSlots.GetItemOrNull(ent, ent.Comp.CoreSlotId);
    }

    public Entity<BatteryComponent>? GetBattery(Entity<ModSuitComponent> ent)
    {
        // The battery may be the core itself or a cell in the core's own slot.
        if (GetCore(ent) is not { } core ||
            !_powerCell.TryGetBatteryFromEntityOrSlot(core, out var battery))
        {
            return null;
        }

        return battery;
    }

    public bool HasCharge(Entity<ModSuitComponent> ent, float amount)
    {
        // Example: charge 4 against an amount of 5 fails; with no battery every amount fails,
        // including 0.
        return GetBattery(ent) is { } battery && _battery.GetCharge(battery.AsNullable()) >= amount;
    }

    public bool TryUseCharge(Entity<ModSuitComponent> ent, float amount)
    {
        // Zero or negative amounts succeed without needing a battery.
        if (amount <= 0f)
            return true;

        return GetBattery(ent) is { } battery && _battery.TryUseCharge(battery.AsNullable(), amount);
    }

    public float GetThemeDrain(Entity<ModSuitComponent> ent)
    {
        return _proto.Index(ent.Comp.Theme).ChargeDrain;
    }

    public float GetTotalDrain(Entity<ModSuitComponent> ent)
    {
        // Example: theme drain 2 and two modules with IdlePower 1 and 0.5, one of them on with
        // ActivePower 3. Inactive gives 0, Activating or Deactivating gives 2, Active gives 2 + 1
        // + 0.5 + 3 = 6.5.
        if (ent.Comp.State == ModSuitState.Inactive)
            return 0f;

        var drain = GetThemeDrain(ent);
        if (ent.Comp.State != ModSuitState.Active)
            return drain;

        foreach (var module in ent.Comp.ModulesContainer.ContainedEntities)
        {
            if (!TryComp<ModModuleComponent>(module, out var comp))
                continue;

            drain += comp.IdlePower;
            if (comp.Active)
                drain += comp.ActivePower;
        }

        return drain;
    }

    public void RefreshDrain(Entity<ModSuitComponent> ent)
    {
        // Asks the battery system to recompute the battery's charge rate; no core or battery means
        // nothing to refresh.
        if (GetBattery(ent) is { } battery)
            _battery.RefreshChargeRate(battery.AsNullable());
    }

    [SubscribeLocalEvent]
    private void OnRefreshChargeRate(Entity<ModSuitComponent> ent, ref RefreshChargeRateEvent args)
    {
        // Drain lowers the rate. Example: a rate of 0 with a total drain of 6.5 becomes -6.5.
        args.NewChargeRate -= GetTotalDrain(ent);
    }

    [SubscribeLocalEvent]
    private void OnBatteryStateChanged(Entity<ModSuitComponent> ent, ref BatteryStateChangedEvent args)
    {
        // Only moves into and out of Empty flip Powered; changes between other battery states
        // leave it alone.
        if (args.NewState == BatteryState.Empty)
            SetPowered(ent, false);
        else if (args.OldState == BatteryState.Empty)
            SetPowered(ent, true);
    }

    [SubscribeLocalEvent]
    private void OnPowerCellChanged(Entity<ModSuitComponent> ent, ref PowerCellChangedEvent args)
    {
        // Skipped while applying networked state and once the component is shutting down.
        if (_timing.ApplyingState || ent.Comp.LifeStage > ComponentLifeStage.Running)
            return;

        RaiseUpdated(ent);
        // An ejected cell means unpowered; otherwise at least 0.01 charge counts as powered.
        SetPowered(ent, !args.Ejected && HasCharge(ent, 0.01f));
        UpdatePowerAlert(ent);
    }

    [SubscribeLocalEvent]
    private void OnSuitEntInserted(Entity<ModSuitComponent> ent, ref EntInsertedIntoContainerMessage args)
    {
        // Ignores insertions before the component is running. Every later insertion raises the
        // update event, but only the core slot affects power.
        if (ent.Comp.LifeStage < ComponentLifeStage.Running)
            return;

        RaiseUpdated(ent);

        if (args.Container.ID != ent.Comp.CoreSlotId || _timing.ApplyingState)
            return;

        RefreshDrain(ent);
        SetPowered(ent, HasCharge(ent, 0.01f));
    }

    [SubscribeLocalEvent]
    private void OnSuitEntRemoved(Entity<ModSuitComponent> ent, ref EntRemovedFromContainerMessage args)
    {
        if (ent.Comp.LifeStage < ComponentLifeStage.Running)
            return;

        RaiseUpdated(ent);

        if (args.Container.ID != ent.Comp.CoreSlotId || _timing.ApplyingState)
            return;

        // Taking out the core always leaves the suit unpowered.
        SetPowered(ent, false);
    }

    private void RaiseUpdated(EntityUid suit)
    {
        var ev = new ModSuitUpdatedEvent();
        RaiseLocalEvent(suit, ref ev);
    }

    private void SetPowered(Entity<ModSuitComponent> ent, bool powered)
    {
        if (ent.Comp.Powered == powered)
            return;

        ent.Comp.Powered = powered;
        Dirty(ent);

        // Modules only react while Active: power returning turns passive modules on, power loss
        // turns off those that cost power and warns the wearer. Drain, speed and alert refresh in
        // every state.
        if (ent.Comp.State == ModSuitState.Active)
        {
            if (powered)
            {
                ActivatePassiveModules(ent);
            }
            else
            {
                DeactivateAllModules(ent, powerLoss: true);

                if (ent.Comp.Wearer is { } wearer)
                    _popup.PopupClient(Loc.GetString("modsuit-out-of-power"), wearer, wearer, PopupType.MediumCaution);
            }
        }

        RefreshDrain(ent);
        RefreshSpeed(ent);
        UpdatePowerAlert(ent);
    }

    /// <summary>
    /// Refreshes the battery alert of every worn suit.
    /// </summary>
    private void UpdatePowerAlerts()
    {
        // Throttled to once per PowerAlertInterval; only worn suits that aren't Inactive and that
        // this side steps get refreshed.
        if (_timing.CurTime < _nextPowerAlertUpdate)
            return;

        _nextPowerAlertUpdate = _timing.CurTime + PowerAlertInterval;
        var query = EntityQueryEnumerator<ModSuitComponent>();
        while (query.MoveNext(out var uid, out var comp))
        {
            if (comp.Wearer == null || comp.State == ModSuitState.Inactive || !ShouldStep(comp))
                continue;

            UpdatePowerAlert((uid, comp));
        }
    }

    private void UpdatePowerAlert(Entity<ModSuitComponent> ent)
    {
        if (_timing.ApplyingState || ent.Comp.Wearer is not { } wearer)
            return;

        // The alert is cleared for an Inactive suit or one without a battery.
        if (ent.Comp.State == ModSuitState.Inactive || GetBattery(ent) is not { } battery)
        {
            _alerts.ClearAlert(wearer, ent.Comp.PowerAlert);
            return;
        }

        var charge = _battery.GetCharge(battery.AsNullable());
        // Negative charge is clamped to 0, then the charge is rounded against MaxCharge into one
        // of six levels used as the alert severity.
        var severity = ContentHelpers.RoundToLevels(MathF.Max(0f, charge), battery.Comp.MaxCharge, 6);
        _alerts.ShowAlert(wearer, ent.Comp.PowerAlert, (short) severity);
    }

    #endregion

    #region Interface

    [SubscribeLocalEvent]
    private void OnUiMessageAttempt(Entity<ModSuitComponent> ent, ref BoundUserInterfaceMessageAttempt args)
    {
        // Every message for this interface is refused for users who fail CanUseInterface.
        if (args.UiKey is ModSuitUiKey && !CanUseInterface(ent, args.Actor))
            args.Cancel();
    }

    public bool CanUseInterface(Entity<ModSuitComponent> ent, EntityUid user)
    {
        // A worn suit's interface is for its wearer alone; an unworn one is open to anyone with
        // hands.
        return ent.Comp.Wearer is { } wearer
            ? wearer == user
            : HasComp<HandsComponent>(user);
    }

    [SubscribeLocalEvent]
    private void OnUiActivate(Entity<ModSuitComponent> ent, ref ModSuitActivateMessage args)
    {
        // Activation and part toggles also require the sender to be the wearer.
        if (ent.Comp.Wearer == args.Actor)
            TryToggleActivation(ent, args.Actor);
    }

    [SubscribeLocalEvent]
    private void OnUiTogglePart(Entity<ModSuitComponent> ent, ref ModSuitTogglePartMessage args)
    {
        if (ent.Comp.Wearer == args.Actor && ent.Comp.PartEntities.ContainsKey(args.Slot))
            TogglePart(ent, args.Slot, args.Actor);
    }

    [SubscribeLocalEvent]
    private void OnUiToggleAllParts(Entity<ModSuitComponent> ent, ref ModSuitToggleAllPartsMessage args)
    {
        if (ent.Comp.Wearer == args.Actor)
            ToggleAllParts(ent, args.Actor);
    }

    [SubscribeLocalEvent]
    private void OnUiModuleToggle(Entity<ModSuitComponent> ent, ref ModSuitModuleToggleMessage args)
    {
        // Module messages don't check the wearer here; TryUseModule and TryRemoveModule run their
        // own access and state checks.
        if (TryGetInstalledModule(ent, args.Module, out var module))
            TryUseModule(module, args.Actor);
    }

    [SubscribeLocalEvent]
    private void OnUiModulePin(Entity<ModSuitComponent> ent, ref ModSuitModulePinMessage args)
    {
        if (TryGetInstalledModule(ent, args.Module, out var module) &&
            TryComp<ModModuleComponent>(module, out var comp))
        {
            TogglePinned(ent, (module, comp));
        }
    }

    [SubscribeLocalEvent]
    private void OnUiModuleRemove(Entity<ModSuitComponent> ent, ref ModSuitModuleRemoveMessage args)
    {
        if (TryGetInstalledModule(ent, args.Module, out var module))
            TryRemoveModule(ent, module, args.Actor);
    }

    private bool TryGetInstalledModule(Entity<ModSuitComponent> ent, NetEntity netModule, out EntityUid module)
    {
        // Only entities already inside this suit's modules container are accepted, so a message
        // naming any other entity does nothing.
        module = GetEntity(netModule);
        return ent.Comp.ModulesContainer.Contains(module);
    }
    #endregion Interface
}
