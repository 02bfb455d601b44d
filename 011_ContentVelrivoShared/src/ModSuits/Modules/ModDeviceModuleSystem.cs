/*
 * Lends a module's device item to the wearer's hand while the module is active and keeps it in a
 * one-slot container on the module otherwise. Activation finds or spawns the device and moves it
 * to any free hand, switching the module off if pickup fails. A device dropped while active is
 * queued in _pendingReturn, and Update reinserts it once the module is inactive. Module and device
 * reference each other through DeviceEntity and Module.
 */
using System.Linq;
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Velrivo.Shared.ModSuits.Systems;
using Content.Shared.Hands;
using Content.Shared.Hands.Components;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Mobs.Systems;
using Robust.Shared.Containers;
using Robust.Shared.GameStates;
using Robust.Shared.Physics.Components;
using Robust.Shared.Physics.Systems;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.ModSuits.Modules;

public sealed class ModDeviceModuleSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly ModSuitSystem _modSuit = default!;
    [Dependency] private readonly SharedContainerSystem _container = default!;
    [Dependency] private readonly SharedHandsSystem _hands = default!;

    /// <summary>
    /// Devices dropped while their module was active; OnDeactivated skips these and Update
    /// reinserts them, outside the unequip event.
    /// </summary>
    private readonly HashSet<EntityUid> _pendingReturn = new();

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        if (_pendingReturn.Count == 0)
            return;

        // Each queued device gets one try: entries skipped below are still dropped by the Clear
        // after the loop.
        foreach (var deviceUid in _pendingReturn)
        {
            if (TerminatingOrDeleted(deviceUid))
                continue;

            if (!TryComp<ModDeviceItemComponent>(deviceUid, out var device) || device.Module is not { } moduleUid)
                continue;

            if (!TryComp<ModDeviceModuleComponent>(moduleUid, out var moduleComp))
                continue;

            // Only return the device while its module is inactive.
            if (TryComp<ModModuleComponent>(moduleUid, out var moduleData) &&
                moduleData.Active)
                continue;

            _container.Insert((deviceUid, Transform(deviceUid), MetaData(deviceUid)), moduleComp.DeviceContainer);
        }
        _pendingReturn.Clear();
    }

    #region Events

    [SubscribeLocalEvent]
    private void OnInit(Entity<ModDeviceModuleComponent> ent, ref ComponentInit args)
    {
        ent.Comp.DeviceContainer = _container.EnsureContainer<ContainerSlot>(ent.Owner, ent.Comp.ContainerId);
    }

    [SubscribeLocalEvent]
    private void OnActivateAttempt(Entity<ModDeviceModuleComponent> ent, ref ModModuleActivateAttemptEvent args)
    {
        // Cancels when there is no user or no free hand, because activation must place the device
        // in a hand.
        if (args.User is { } user && _hands.CountFreeHands(user) > 0)
            return;

        args.Cancelled = true;
        args.Reason = "modsuit-module-hands-full";
    }

    [SubscribeLocalEvent]
    private void OnActivated(Entity<ModDeviceModuleComponent> ent, ref ModModuleActivatedEvent args)
    {
        if (args.Wearer is not { } wearer)
            return;

        if (GetOrSpawnDevice(ent) is not { } device)
            return;

        // Stops a queued return from pulling a freshly reactivated device back out of the hand.
        _pendingReturn.Remove(device);

        // Put the device in any hand; turn the module off again if that fails.
        if (!_hands.TryPickupAnyHand(wearer, device))
            Deactivate(ent);
    }

    [SubscribeLocalEvent]
    private void OnDeactivated(Entity<ModDeviceModuleComponent> ent, ref ModModuleDeactivatedEvent args)
    {
        // Pull the device back into the container when it is being deactivated.
        if (ent.Comp.DeviceEntity is not { } device || _pendingReturn.Contains(device) || ent.Comp.DeviceContainer.Contains(device) || TerminatingOrDeleted(device))
            return;

        // Reached only for devices that are neither queued for Update, already in the slot, nor
        // being deleted.
        _container.Insert((device, Transform(device), MetaData(device)), ent.Comp.DeviceContainer);
    }

    [SubscribeLocalEvent]
    private void OnDeviceDropped(Entity<ModDeviceItemComponent> ent, ref GotUnequippedHandEvent args)
    {
        // Skipped while game state is applied, and unless the linked module is still active; a
        // drop from an inactive module needs no return.
        if (_timing.ApplyingState || !TryComp<ModDeviceModuleComponent>(ent.Comp.Module, out var moduleComp) || !TryComp<ModModuleComponent>(ent.Comp.Module, out var moduleData) || !moduleData.Active)
            return;

        _pendingReturn.Add(ent);

        // Queued first, so OnDeactivated sees the device as pending and leaves the insert to
        // Update.
        Deactivate((ent.Comp.Module.Value, moduleComp));
    }

    [SubscribeLocalEvent]
    private void OnDeviceShutdown(Entity<ModDeviceItemComponent> ent, ref ComponentShutdown args)
    {
        _pendingReturn.Remove(ent);

        if (ent.Comp.Module is not { } module || !TryComp<ModDeviceModuleComponent>(module, out var moduleComp))
            return;

        // A device that is no longer the module's current one must not clear the newer reference.
        if (moduleComp.DeviceEntity != ent.Owner)
            return;

        moduleComp.DeviceEntity = null;
        Dirty(module, moduleComp);
    }

    #endregion

    #region Logic

    /// <summary>
    /// Order: the tracked device if not deleted, then whatever sits in the slot, then a predicted
    /// spawn into the slot that links both components; null if the spawn fails.
    /// </summary>
    private EntityUid? GetOrSpawnDevice(Entity<ModDeviceModuleComponent> ent)
    {
        if (ent.Comp.DeviceEntity is { } existing && !Deleted(existing))
            return existing;

        if (ent.Comp.DeviceContainer.ContainedEntity is { } contained)
            return contained;

        if (!PredictedTrySpawnInContainer(ent.Comp.Device, ent, ent.Comp.ContainerId, out var uid))
            return null;

        var comp = EnsureComp<ModDeviceItemComponent>(uid.Value);
        comp.Module = ent;
        Dirty(uid.Value, comp);

        ent.Comp.DeviceEntity = uid;
        Dirty(ent);

        return uid;
    }

    /// <summary>
    /// Changes which device this module spawns and deletes any already-spawned device.
    /// </summary>
    public void SetDevice(Entity<ModDeviceModuleComponent> ent, EntProtoId device)
    {
        if (ent.Comp.Device == device)
            return;

        // Read before switching off, so the module is turned back on only if it was active on
        // entry.
        var wasActive = TryComp<ModModuleComponent>(ent, out var moduleData) && moduleData.Active;

        // Turn an active module off before swapping the device and back on afterwards.
        _modSuit.TryGetModuleSuit(ent.Owner, out var suit);
        if (wasActive && suit.Comp != null)
            _modSuit.SetModuleActive(suit, (ent, moduleData!), false);

        // Deleting both the tracked device and any spare leaves nothing for GetOrSpawnDevice to
        // reuse, so the next activation spawns the new prototype.
        if (ent.Comp.DeviceEntity is { } old)
        {
            _pendingReturn.Remove(old);
            ent.Comp.DeviceEntity = null;
            PredictedQueueDel(old);
        }
        if (ent.Comp.DeviceContainer.ContainedEntity is { } spare)
        {
            _container.Remove(spare, ent.Comp.DeviceContainer, destination: null);
            PredictedQueueDel(spare);
        }

        ent.Comp.Device = device;
        Dirty(ent);

        if (wasActive && suit.Comp != null)
            _modSuit.SetModuleActive(suit, (ent, moduleData!), true);
    }

    /// <summary>
    /// Turns the module off through its suit if it is active.
    /// </summary>
    private void Deactivate(Entity<ModDeviceModuleComponent> ent)
    {
        // With no suit found, an active module is left active.
        if (TryComp<ModModuleComponent>(ent, out var moduleData) &&
            moduleData.Active && _modSuit.TryGetModuleSuit(ent.Owner, out var suit))
            _modSuit.SetModuleActive(suit, (ent, moduleData), false);
    }

    #endregion
}
