using System.Numerics;
using Content.Shared.Audio;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Inventory;
using Content.Shared.Inventory.Events;
using Content.Shared.Item;
using Content.Shared.Weapons.Ranged.Components;
using Robust.Shared.Analyzers;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Map;
using Robust.Shared.Network;
using Robust.Shared.Physics;
using Robust.Shared.Physics.Components;
using Robust.Shared.Physics.Controllers;
using Robust.Shared.Physics.Systems;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// See <see cref="ModMagneticHarnessComponent"/>.
/// </summary>
public sealed partial class ModMagneticHarnessSystem : VirtualController
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly INetManager _net = default!;
    [Dependency] private readonly InventorySystem _inventory = default!;
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedContainerSystem _container = default!;
    [Dependency] private readonly SharedHandsSystem _hands = default!;

    private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(5);

    private readonly List<EntityUid> _forget = [];

    [SubscribeLocalEvent]
    private void OnDidEquip(Entity<ModMagneticHarnessComponent> ent, ref DidEquipEvent args)
    {
        // Skipped while applying server state, because the magnetized component arrives through
        // that state.
        if (_timing.ApplyingState
            || !ent.Comp.Slots.Contains(args.Slot)
            || !HasComp<GunComponent>(args.Equipment))
        {
            return;
        }

        var magnetized = EnsureComp<ModMagnetizedGunComponent>(args.Equipment);
        magnetized.Wearer = ent;
        magnetized.Slot = args.Slot;
        magnetized.LooseSince = null;
        magnetized.Launched = false;
        Dirty(args.Equipment, magnetized);
        // Recomputes prediction now that the gun carries magnetized state.
        PhysicsSystem.UpdateIsPredicted(args.Equipment);
    }

    public override void UpdateBeforeSolve(bool prediction, float frameTime)
    {
        base.UpdateBeforeSolve(prediction, frameTime);

        var time = _timing.CurTime;

        // Removals are collected and done after the query, so components are not removed
        // mid-enumeration.
        _forget.Clear();

        var query = EntityQueryEnumerator<ModMagnetizedGunComponent, PhysicsComponent>();
        while (query.MoveNext(out var uid, out var magnetized, out var body))
        {
            // During prediction, only bodies flagged for prediction are simulated.
            if (prediction && !body.Predict)
                continue;

            // if the wearer goes away delete the component, don't catch it
            var owner = magnetized.Wearer;
            if (TerminatingOrDeleted(owner))
            {
                // Only the server removes the component; clients receive the removal through
                // state.
                if (_net.IsServer)
                    _forget.Add(uid);

                continue;
            }

            // the gun has been caught or anchored, stop tracking it
            if (_container.IsEntityInContainer(uid) || Transform(uid).Anchored || !TryComp(owner, out ModMagneticHarnessComponent? harness))
            {
                // Clearing LooseSince means the next time the gun is loose, the delay starts from
                // zero.
                Reset((uid, magnetized), body, null);
                continue;
            }

            var bodyCoords = TransformSystem.GetMapCoordinates(uid);
            var ownerCoords = TransformSystem.GetMapCoordinates(owner);
            var diff = ownerCoords.Position - bodyCoords.Position;
            var diffLength = diff.Length();

            // if it went out of range then stop tracking it
            if (bodyCoords.MapId != ownerCoords.MapId || diffLength > harness.Range)
            {
                Reset((uid, magnetized), body, null);
                continue;
            }

            // it was just thrown
            if (magnetized.LooseSince is not {} last)
            {
                // The first loose tick only records the time; pulling begins once Delay has
                // elapsed.
                magnetized.LooseSince = time;
                Dirty(uid, magnetized);
                PhysicsSystem.UpdateIsPredicted(uid);
                continue;
            }

            // magnet is powering up
            var delta = time - last;
            if (delta < harness.Delay)
                continue;

            // within catching range so just try to catch it
            // this won't happen when client is applying state as the delay has to elapse first
            if (diffLength <= harness.CatchDistance)
            {
                // wait for server
                PhysicsSystem.SetLinearVelocity(uid, Vector2.Zero, body: body);
                if (_net.IsClient)
                    continue;

                // LooseSince is set in the future, so delta stays below Delay for RetryDelay plus
                // Delay. With a 2s Delay, the next pull starts 7s later.
                if (!TryCatch(uid, magnetized, owner, harness))
                    Reset((uid, magnetized), body, time + RetryDelay);

                continue;
            }

            // it took too long so give up for now
            if (delta > harness.Delay + harness.PullTime + harness.GiveUpTime)
            {
                Reset((uid, magnetized), body, time + RetryDelay);

                continue;
            }

            // started moving toward owner
            var launched = delta >= harness.Delay + harness.PullTime;
            if (launched && !magnetized.Launched)
            {
                magnetized.Launched = true;
                Dirty(uid, magnetized);
                _audio.PlayPredicted(harness.LaunchSound, uid, owner);
            }

            // make it airborne so it ignores map collisions
            if (body.BodyStatus != BodyStatus.InAir)
                PhysicsSystem.SetBodyStatus(uid, body, BodyStatus.InAir);

            // bump towards owner
            var speed = launched ? harness.LaunchSpeed : harness.PullSpeed;
            // Unit vector toward the wearer, scaled by speed.
            PhysicsSystem.SetLinearVelocity(uid, diff / diffLength * speed, body: body);

            // stop it from spinning
            PhysicsSystem.SetAngularVelocity(uid, 0, body: body);
        }

        foreach (var uid in _forget)
        {
            RemComp<ModMagnetizedGunComponent>(uid);
        }
    }

    /// <summary>
    /// Try to catch a magnetized gun, returning false if it failed.
    /// </summary>
    private bool TryCatch(EntityUid gun, ModMagnetizedGunComponent magnetized, EntityUid owner, ModMagneticHarnessComponent harness)
    {
        // Grounded before equipping, so a failed catch does not leave it airborne.
        if (TryComp(gun, out PhysicsComponent? body))
            PhysicsSystem.SetBodyStatus(gun, body, BodyStatus.OnGround);

        // try equipping to the required slot
        var equipped = _inventory.TryEquip(owner, gun, magnetized.Slot);

        // equipping failed and the harness has a different slot so try it
        if (!equipped)
            foreach (var slot in harness.Slots)
            {
                if (slot == magnetized.Slot)
                    continue; // already failed

                if (_inventory.TryEquip(owner, gun, slot))
                {
                    equipped = true;
                    break;
                }
            }

        // couldn't equip to slots, put it in hands
        if (!equipped)
            equipped = _hands.TryPickupAnyHand(owner, gun);

        if (equipped)
            _audio.PlayPvs(harness.CatchSound, owner);

        return equipped;
    }

    private void Reset(Entity<ModMagnetizedGunComponent> ent, PhysicsComponent body, TimeSpan? looseSince)
    {
        // Does nothing if already in the requested state, which avoids redundant dirtying.
        if (ent.Comp.LooseSince == looseSince && !ent.Comp.Launched)
            return;

        // Stops it only if it was in flight and is still loose in the world.
        if (ent.Comp.LooseSince != null && body.BodyStatus == BodyStatus.InAir && !_container.IsEntityInContainer(ent))
        {
            PhysicsSystem.SetLinearVelocity(ent, Vector2.Zero, body: body);
            PhysicsSystem.SetBodyStatus(ent, body, BodyStatus.OnGround);
        }

        ent.Comp.LooseSince = looseSince;
        ent.Comp.Launched = false;
        Dirty(ent);
        PhysicsSystem.UpdateIsPredicted(ent);
    }
}
