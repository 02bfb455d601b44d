/*
 * Lets a modsuit wearer grab a loose dynamic entity at range and steer it toward a cursor point
 * until it is let go. Activating the module links both ways: the module's User names the wearer,
 * and a relay component on the wearer names the module. Deactivation or a wearer change breaks
 * that link and drops anything held. Client network events grab, move the cursor and release, and
 * a grab records the target in Held and marks it with a held component. Before each physics solve,
 * the server pushes every held entity toward the clamped cursor at a mass-limited speed, and lets
 * go when the target becomes invalid or strays too far.
 */
using System;
using System.Numerics;
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Velrivo.Shared.ModSuits.Systems;
using Content.Shared.Interaction;
using Content.Shared.Movement.Pulling.Components;
using Content.Shared.Movement.Pulling.Systems;
using Content.Shared.Physics;
using Content.Shared.Throwing;
using Content.Shared.Whitelist;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Map;
using Robust.Shared.Maths;
using Robust.Shared.Network;
using Robust.Shared.Physics;
using Robust.Shared.Physics.Components;
using Robust.Shared.Physics.Controllers;
using Robust.Shared.Serialization;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Simulates the telekinesis states for modsuit kinesis modules.
/// Runs on server and client.
/// </summary>
public sealed class ModKinesisSystem : VirtualController
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly INetManager _net = default!;

    [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;
    [Dependency] private readonly ModSuitSystem _modSuit = default!;
    [Dependency] private readonly PullingSystem _pulling = default!;
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedContainerSystem _container = default!;
    [Dependency] private readonly SharedInteractionSystem _interaction = default!;
    [Dependency] private readonly ThrowingSystem _throwing = default!;

    /// <summary>
    /// Extra distance the held entity may drift before the grab breaks on its own.
    /// </summary>
    private const float LeashSlack = 1.5f;

    /// <summary>
    /// Scales the held entity's current velocity into the throw vector on release.
    /// </summary>
    private const float ThrowDistanceFactor = 0.6f;

    /// <summary>
    /// Does nothing while server game state is being applied, or when the event carries no wearer.
    /// </summary>
    private void OnActivated(Entity<ModKinesisModuleComponent> ent, ref ModModuleActivatedEvent args)
    {
        if (_timing.ApplyingState || args.Wearer is not { } user)
            return;

        // TryGetModule starts from this relay on the sender's entity, and it accepts the relay
        // only if the module's User still points back here.
        var relay = EnsureComp<ModKinesisUserComponent>(user);
        relay.Module = ent;
        Dirty(user, relay);

        ent.Comp.User = user;
        Dirty(ent);
    }

    private void OnDeactivated(Entity<ModKinesisModuleComponent> ent, ref ModModuleDeactivatedEvent args)
    {
        Stop(ent);
    }

    private void OnWearerChanged(Entity<ModKinesisModuleComponent> ent, ref ModSuitWearerChangedEvent args)
    {
        Stop(ent);
    }

    /// <summary>
    /// Drops any held entity without a throw, then removes the wearer's relay only if it still
    /// names this module, so a relay that names another module is left in place.
    /// </summary>
    private void Stop(Entity<ModKinesisModuleComponent> ent)
    {
        if (_timing.ApplyingState)
            return;

        Release(ent, false);

        if (ent.Comp.User is { } user)
        {
            if (TryComp(user, out ModKinesisUserComponent? relay) && relay.Module == ent.Owner)
            {
                RemCompDeferred<ModKinesisUserComponent>(user);
            }
        }

        ent.Comp.User = null;
        Dirty(ent);
    }

    #region Input

    /// <summary>
    /// A module holds at most one entity, so a grab is ignored while Held is set.
    /// </summary>
    private void OnGrab(ModKinesisGrabEvent msg, EntitySessionEventArgs args)
    {
        if (args.SenderSession.AttachedEntity is not { } user
            || !TryGetModule(user, out var module) || module.Comp.Held != null)
        {
            return;
        }

        if (!TryGetEntity(msg.Target, out var target))
            return;

        if (!CanGrab(module, user, target.Value))
            return;

        // Charge is spent only after CanGrab passes, so a refused target costs nothing.
        if (!_modSuit.TryGetModuleSuit(module, out var suit) || !_modSuit.TryUseCharge(suit, module.Comp.GrabPower))
            return;

        // The manual grip wins over any other grab, so an active pull is stopped first.
        if (TryComp(target, out PullableComponent? pullable) && pullable.BeingPulled)
        {
            _pulling.TryStopPull(target.Value, pullable, user);
        }

        module.Comp.Held = target;
        // Stored in map coordinates because the physics step compares it against map positions.
        module.Comp.Cursor = TransformSystem.ToMapCoordinates(GetCoordinates(msg.Cursor));
        Dirty(module);

        // This marker lets CanGrab refuse the same entity to a second module.
        var holding = EnsureComp<ModKinesisHeldComponent>(target.Value);
        holding.Module = module;
        Dirty(target.Value, holding);

        // The body stays in air while held; Release sets it back on the ground unless it is
        // thrown.
        if (TryComp(target, out PhysicsComponent? body))
            PhysicsSystem.SetBodyStatus(target.Value, body, BodyStatus.InAir);

        // Any earlier loop is stopped before a new one starts, so each module tracks only one hold
        // sound.
        module.Comp.HoldStream = _audio.Stop(module.Comp.HoldStream);
        module.Comp.HoldStream = _audio.PlayPvs(module.Comp.HoldSound, target.Value)?.Entity;
    }

    /// <summary>
    /// Overwrites the cursor even when nothing is held; a grab sets its own starting cursor and
    /// Release clears it.
    /// </summary>
    private void OnCursor(ModKinesisCursorEvent msg, EntitySessionEventArgs args)
    {
        if (args.SenderSession.AttachedEntity is not { } user
            || !TryGetModule(user, out var module))
        {
            return;
        }

        module.Comp.Cursor = TransformSystem.ToMapCoordinates(GetCoordinates(msg.Cursor));
    }

    private void OnRelease(ModKinesisReleaseEvent msg, EntitySessionEventArgs args)
    {
        if (args.SenderSession.AttachedEntity is not { } user
            || !TryGetModule(user, out var module))
        {
            return;
        }

        Release(module, true);
    }

    /// <summary>
    /// Resolves the kinesis module the user is currently wearing.
    /// </summary>
    private bool TryGetModule(EntityUid user, out Entity<ModKinesisModuleComponent> module)
    {
        module = default;

        // The last check rejects a relay whose module now names a different user.
        if (!TryComp(user, out ModKinesisUserComponent? relay)
            || relay.Module is not { } uid
            || !TryComp(uid, out ModKinesisModuleComponent? comp)
            || comp.User != user)
        {
            return false;
        }

        module = new Entity<ModKinesisModuleComponent>(uid, comp);
        return true;
    }

    /// <summary>
    /// Passing the module's Blacklist counts as a refusal, as do self, deleting, contained,
    /// non-dynamic, anchored or already held targets. What remains must be within Range with no
    /// impassable collision in between.
    /// </summary>
    private bool CanGrab(Entity<ModKinesisModuleComponent> module, EntityUid user, EntityUid target)
    {
        if (target == user
            || TerminatingOrDeleted(target)
            || _container.IsEntityInContainer(target)
            || !TryComp(target, out PhysicsComponent? body)
            || body.BodyType != BodyType.Dynamic
            || Transform(target).Anchored
            || HasComp<ModKinesisHeldComponent>(target)
            || _whitelist.IsWhitelistPass(module.Comp.Blacklist, target))
        {
            return false;
        }

        return _interaction.InRangeUnobstructed((user, Transform(user)),
            (target, Transform(target)),
            module.Comp.Range,
            CollisionGroup.Impassable | CollisionGroup.InteractImpassable);
    }

    /// <summary>
    /// Module state is cleared before the target is checked, so the module is free again even if
    /// the target is already being deleted.
    /// </summary>
    private void Release(Entity<ModKinesisModuleComponent> ent, bool fling)
    {
        if (ent.Comp.Held is not { } target)
            return;

        ent.Comp.Held = null;
        ent.Comp.Cursor = null;
        ent.Comp.HoldStream = _audio.Stop(ent.Comp.HoldStream);
        Dirty(ent);

        if (TerminatingOrDeleted(target))
            return;

        RemCompDeferred<ModKinesisHeldComponent>(target);

        if (!TryComp(target, out PhysicsComponent? body))
            return;

        var velocity = body.LinearVelocity;
        var speed = velocity.Length();

        // Releasing while barely moving settles where it floats instead of drifting away on its own.
        if (fling && speed >= ent.Comp.ThrowThreshold)
        {
            _throwing.TryThrow(target,
                velocity * ThrowDistanceFactor,
                speed,
                ent.Comp.User,
                0f,
                null,
                false,
                false);

            _audio.PlayPvs(ent.Comp.ThrowSound, target);
        }
        else
        {
            PhysicsSystem.SetBodyStatus(target, body, BodyStatus.OnGround);
        }
    }

    #endregion

    #region Physics

    /// <summary>
    /// Clients return right after the base call, so only the server moves held entities.
    /// </summary>
    public override void UpdateBeforeSolve(bool prediction, float frameTime)
    {
        base.UpdateBeforeSolve(prediction, frameTime);

        // The server owns the simulation of held entities.
        if (_net.IsClient)
            return;

        var query = EntityQueryEnumerator<ModKinesisModuleComponent>();
        while (query.MoveNext(out var uid, out var comp))
        {
            if (comp.Held is not { } target)
                continue;

            // Losing the wearer, or the target being deleted, contained, anchored or left without
            // physics, ends the hold with no throw.
            if (comp.User is not { } user
                || TerminatingOrDeleted(target)
                || _container.IsEntityInContainer(target)
                || Transform(target).Anchored
                || !TryComp(target, out PhysicsComponent? body))
            {
                Release((uid, comp), false);
                continue;
            }

            var userPos = TransformSystem.GetMapCoordinates(user);
            var targetPos = TransformSystem.GetMapCoordinates(target);

            // The leash is Range plus LeashSlack; with Range 5, a target more than 6.5 from the
            // wearer, or on another map, is dropped.
            if (userPos.MapId != targetPos.MapId || (targetPos.Position - userPos.Position).Length() > comp.Range + LeashSlack)
            {
                Release((uid, comp), false);
                continue;
            }

            // With no cursor, or a cursor on another map, the target's own position is used, so
            // the velocity comes out zero and the target holds still.
            var cursor = comp.Cursor is { MapId: var mapId } point && mapId == userPos.MapId ? point.Position : targetPos.Position;
            var offset = cursor - userPos.Position;

            // The cursor is pulled back onto the circle of radius Range: with the user at (0, 0),
            // cursor (6, 8) and Range 5, it becomes (3, 4).
            if (offset.Length() > comp.Range)
                cursor = userPos.Position + offset.Normalized() * comp.Range;

            // The speed cap falls as mass rises, and the mass is floored at 0.1 to avoid dividing
            // by zero. For example, MassSpeedFactor 20 and mass 10 give 2, which is then clamped
            // into [MinSpeed, MaxSpeed].
            var fastest = Math.Clamp(comp.MassSpeedFactor / MathF.Max(body.Mass, 0.1f), comp.MinSpeed, comp.MaxSpeed);
            // Velocity is proportional to the remaining gap times Gain, so the target slows as it
            // closes on the cursor.
            var velocity = (cursor - targetPos.Position) * comp.Gain;

            if (velocity.Length() > fastest)
                velocity = velocity.Normalized() * fastest;

            PhysicsSystem.SetLinearVelocity(target, velocity, body: body);
            // Spin is zeroed every step, so a held entity does not rotate.
            PhysicsSystem.SetAngularVelocity(target, 0f, body: body);
        }
    }

    #endregion

    public override void AutoSubscriptions()
    {
        base.AutoSubscriptions();

        // Module lifecycle arrives as local events, while grab, cursor and release come from
        // clients as network events.
        SubscribeLocalEvent<ModKinesisModuleComponent, ModModuleActivatedEvent>(OnActivated);
        SubscribeLocalEvent<ModKinesisModuleComponent, ModModuleDeactivatedEvent>(OnDeactivated);
        SubscribeLocalEvent<ModKinesisModuleComponent, ModSuitWearerChangedEvent>(OnWearerChanged);

        SubscribeNetworkEvent<ModKinesisGrabEvent>(OnGrab);
        SubscribeNetworkEvent<ModKinesisCursorEvent>(OnCursor);
        SubscribeNetworkEvent<ModKinesisReleaseEvent>(OnRelease);
    }
}
