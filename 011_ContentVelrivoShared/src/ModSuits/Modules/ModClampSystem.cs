/*
 * Lets a clamp module pick up entities into an internal container and put them back down, each
 * action gated by a do-after. A click on a grabbable target starts a grab. A click on anything
 * else, while the clamp holds something, starts a drop at the clicked spot. Completing a grab
 * inserts the target, and completing a drop removes the most recently listed item. The contents
 * are spilled at the clamp's position when the clamp is stored inside a device module entity or is
 * being deleted. These spills are skipped while network state is being applied.
 */
using Content.Shared.DoAfter;
using Content.Shared.Effects;
using Content.Shared.Examine;
using Content.Shared.Interaction;
using Content.Shared.Item;
using Content.Shared.Popups;
using Content.Shared.Whitelist;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Containers;
using Robust.Shared.Physics;
using Robust.Shared.Physics.Components;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.ModSuits.Modules;

public sealed class ModClampSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedContainerSystem _container = default!;
    [Dependency] private readonly SharedDoAfterSystem _doAfter = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;
    [Dependency] private readonly SharedTransformSystem _transform = default!;

    [SubscribeLocalEvent]
    private void OnInit(Entity<ModClampComponent> ent, ref ComponentInit args)
    {
        // Created on init so every later handler can use Container without creating it first.
        ent.Comp.Container = _container.EnsureContainer<Container>(ent, ent.Comp.ContainerId);
    }

    [SubscribeLocalEvent]
    private void OnStored(Entity<ModClampComponent> ent, ref EntGotInsertedIntoContainerMessage args)
    {
        // Only a container owned by an entity with ModDeviceModuleComponent triggers a spill.
        // Storing the clamp elsewhere keeps its contents.
        if (!_timing.ApplyingState && HasComp<ModDeviceModuleComponent>(args.Container.Owner))
            DropAll(ent);
    }

    [SubscribeLocalEvent]
    private void OnTerminating(Entity<ModClampComponent> ent, ref EntityTerminatingEvent args)
    {
        if (!_timing.ApplyingState)
            DropAll(ent);
    }

    [SubscribeLocalEvent]
    private void OnExamined(Entity<ModClampComponent> ent, ref ExaminedEvent args)
    {
        args.PushMarkup(Loc.GetString(
            "modsuit-clamp-examine",
            ("count", ent.Comp.Container.ContainedEntities.Count),
            ("max", ent.Comp.MaxContents)));
    }

    [SubscribeLocalEvent]
    private void OnAfterInteract(Entity<ModClampComponent> ent, ref AfterInteractEvent args)
    {
        if (args.Handled || !args.CanReach)
            return;

        // A valid target takes priority. Only clicks that cannot grab fall through to dropping.
        if (args.Target is { } target && CanGrab(ent, target, args.User))
        {
            args.Handled = true;

            // The event is still marked handled when the clamp is full, so the click does nothing
            // else and only shows the popup.
            if (ent.Comp.Container.ContainedEntities.Count >= ent.Comp.MaxContents)
            {
                _popup.PopupClient(Loc.GetString("modsuit-clamp-full"), args.User, args.User);
                return;
            }

            _doAfter.TryStartDoAfter(new DoAfterArgs(
                EntityManager,
                args.User,
                ent.Comp.GrabDelay,
                new ModClampGrabDoAfterEvent(),
                ent,
                target,
                ent)
            {
                BreakOnMove = true,
                BreakOnDamage = true
            });

            // The sound plays when the grab starts, not when it finishes.
            _audio.PlayPredicted(ent.Comp.Sound, ent, args.User);
            return;
        }

        // An empty clamp leaves the click unhandled for other systems.
        if (ent.Comp.Container.ContainedEntities.Count == 0)
            return;

        args.Handled = true;

        // The click location is stored in the event as network coordinates, so the drop lands
        // where the user clicked once the delay ends.
        var eventArgs = new ModClampDropDoAfterEvent(GetNetCoordinates(args.ClickLocation));
        _doAfter.TryStartDoAfter(new DoAfterArgs(
            EntityManager,
            args.User,
            ent.Comp.DropDelay,
            eventArgs,
            ent,
            used: ent)
        {
            BreakOnMove = true,
            BreakOnDamage = true
        });
    }

    [SubscribeLocalEvent]
    private void OnGrab(Entity<ModClampComponent> ent, ref ModClampGrabDoAfterEvent args)
    {
        if (args.Cancelled || args.Handled || args.Target is not { } target)
            return;

        args.Handled = true;

        // The checks are repeated because the target or the clamp's contents may have changed
        // during the delay.
        if (!CanGrab(ent, target, args.User) ||
            ent.Comp.Container.ContainedEntities.Count >= ent.Comp.MaxContents)
        {
            return;
        }

        _container.Insert(target, ent.Comp.Container);
        _popup.PopupClient(Loc.GetString("modsuit-clamp-grab", ("item", target)), args.User, args.User);
    }

    [SubscribeLocalEvent]
    private void OnDrop(Entity<ModClampComponent> ent, ref ModClampDropDoAfterEvent args)
    {
        if (args.Cancelled || args.Handled || ent.Comp.Container.ContainedEntities.Count == 0)
            return;

        args.Handled = true;

        // Drops one entity per action, the last entry in ContainedEntities, placed at the saved
        // click coordinates.
        var last = ent.Comp.Container.ContainedEntities[^1];
        _container.Remove(last, ent.Comp.Container, reparent: true, destination: GetCoordinates(args.Coordinates));
        _audio.PlayPredicted(ent.Comp.Sound, ent, args.User);
    }

    private void DropAll(Entity<ModClampComponent> ent)
    {
        // Also tolerates a Container that was never assigned.
        if (ent.Comp.Container == null || ent.Comp.Container.ContainedEntities.Count == 0)
            return;

        // Everything is released at the clamp's mover coordinates, so the items end up where the
        // clamp is.
        _container.EmptyContainer(ent.Comp.Container,
            true,
            _transform.GetMoverCoordinates(ent.Owner));
    }

    private bool CanGrab(Entity<ModClampComponent> ent, EntityUid target, EntityUid user)
    {
        // Rejects the user, the clamp itself, anything already held, anchored entities and static
        // physics bodies before consulting the whitelist.
        if (target == user ||
            target == ent.Owner ||
            ent.Comp.Container.Contains(target) ||
            Transform(target).Anchored ||
            (TryComp<PhysicsComponent>(target, out var physics) && physics.BodyType == BodyType.Static))
        {
            return false;
        }

        return _whitelist.IsWhitelistPass(ent.Comp.Whitelist, target);
    }
}
