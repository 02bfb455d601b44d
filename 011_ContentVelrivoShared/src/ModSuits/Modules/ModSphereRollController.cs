using System.Numerics;
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Velrivo.Shared.ModSuits.Systems;
using Content.Shared.Damage;
using Content.Shared.Damage.Components;
using Content.Shared.Damage.Systems;
using Content.Shared.Friction;
using Content.Shared.Gravity;
using Content.Shared.Maps;
using Content.Shared.Mobs.Components;
using Content.Shared.Mobs.Systems;
using Content.Shared.Movement.Pulling.Components;
using Content.Shared.Stunnable;
using Content.Shared.Standing;
using Content.Shared.Whitelist;
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Map;
using Robust.Shared.Network;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Physics.Components;
using Robust.Shared.Physics.Controllers;
using Robust.Shared.Physics.Events;
using Robust.Shared.Physics.Systems;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Drives <see cref="ModSphereFormComponent"/>: steering and rolling friction against
/// last tick's inputs, post-solve bounce off walls, drilling and pushing aside other mobs.
/// </summary>
public sealed class ModSphereRollController : VirtualController
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly INetManager _net = default!;
    [Dependency] private readonly ITileDefinitionManager _tileDefs = default!;
    [Dependency] private readonly DamageableSystem _damageable = default!;
    [Dependency] private readonly EntityLookupSystem _lookup = default!;
    [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;
    [Dependency] private readonly MobStateSystem _mobState = default!;
    [Dependency] private readonly ModSuitSystem _modSuit = default!;
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedGravitySystem _gravity = default!;
    [Dependency] private readonly SharedMapSystem _map = default!;
    [Dependency] private readonly SharedStaminaSystem _stamina = default!;
    [Dependency] private readonly SharedStunSystem _stun = default!;
    [Dependency] private readonly StandingStateSystem _standing = default!;

    [Dependency] private readonly EntityQuery<MapGridComponent> _gridQuery = default!;
    [Dependency] private readonly EntityQuery<ModSphereTransformModuleComponent> _moduleQuery = default!;
    [Dependency] private readonly EntityQuery<ModSphereDrillComponent> _drillQuery = default!;
    [Dependency] private readonly EntityQuery<PullableComponent> _pullableQuery = default!;
    [Dependency] private readonly EntityQuery<TileFrictionModifierComponent> _frictionQuery = default!;

    // Hits farther than this from the ring are forgotten.
    private const float HitForgetRange = 1.5f;

    // A shoved mob must lie within this dot product of the ring's travel direction.
    private const float KnockdownCone = 0.5f;

    // Drilled entities must lie within this dot product of the ring's travel direction.
    private const float DrillCone = 0.55f;

    // Extra reach beyond the ring's radius when drilling.
    private const float DrillSkin = 0.05f;

    private readonly HashSet<Entity<MobStateComponent>> _mobs = new();
    private readonly HashSet<Entity<PhysicsComponent>> _statics = new();

    // Drilling causes HP changes, which RaiseLocalEvent doesn't handle in prediction - they are
    // raised afterwards on the server instead.
    private readonly List<(EntityUid Entity, EntityUid Drill, EntityUid User)> _pendingDrills = new();

    public override void Initialize()
    {
        // Running after tile friction means the steering and rolling resistance here start from
        // the velocity that controller has already adjusted this tick.
        UpdatesAfter.Add(typeof(TileFrictionController));
        base.Initialize();
    }

    public override void UpdateBeforeSolve(bool prediction, float frameTime)
    {
        base.UpdateBeforeSolve(prediction, frameTime);

        var query = EntityQueryEnumerator<ModSphereFormComponent, PhysicsComponent, TransformComponent>();
        while (query.MoveNext(out var uid, out var form, out var physics, out var xform))
        {
            if (prediction && !physics.Predict)
                continue;

            if (!_moduleQuery.TryComp(form.Module, out var module))
                continue;

            // Work from the velocity left over from the end of the last tick.
            var velocity = physics.LinearVelocity;
            // Pruning happens before the gravity check, so hits are still forgotten while
            // weightless and those bodies can collide with the ring again.
            var dirty = PruneHits((uid, form), xform);

            // A sphere in zero-gravity must not spin itself into motion.
            if (!_gravity.IsWeightless(uid))
            {
                Steer((uid, form), module, frameTime, ref velocity);
                ApplyRollingResistance(uid, module, xform, frameTime, ref velocity);

                var speed = velocity.Length();
                // The near-zero speed guard keeps the division below from producing a huge or
                // undefined direction.
                if (speed > 0.01f)
                {
                    var direction = velocity / speed;
                    var position = TransformSystem.GetWorldPosition(xform);
                    // Knockdown and drilling share the direction taken before any knockdown
                    // slowdown, so the drill cone aims along the same path.
                    dirty |= KnockdownMobs((uid, form), module, xform.MapID, position, direction, ref velocity);
                    dirty |= Drill((uid, form), module, xform, position, direction, frameTime, ref velocity);
                }
            }

            if (dirty)
                Dirty(uid, form);

            PhysicsSystem.SetLinearVelocity(uid, velocity, body: physics);
            // This is kept so the post-solve pass can measure how much the solver changed the
            // velocity.
            form.PreSolveVelocity = velocity;
        }
    }

    public override void UpdateAfterSolve(bool prediction, float frameTime)
    {
        base.UpdateAfterSolve(prediction, frameTime);

        var query = EntityQueryEnumerator<ModSphereFormComponent, PhysicsComponent>();
        while (query.MoveNext(out var uid, out var form, out var physics))
        {
            if (prediction && !physics.Predict)
                continue;

            if (!_moduleQuery.TryComp(form.Module, out var module))
                continue;

            var postSolve = physics.LinearVelocity;
            // For example, hitting a wall at (5, 0) and stopping gives change (5, 0) and impact 5.
            // With restitution 0.5 the ring leaves at (-2.5, 0).
            var change = form.PreSolveVelocity - postSolve;
            var impact = change.Length();

            if (impact < module.BounceThreshold)
                continue;

            PhysicsSystem.SetLinearVelocity(uid, postSolve - change * module.Restitution, body: physics);

            if (impact < module.ImpactSoundThreshold)
                continue;

            form.LastImpact = _timing.CurTime;
            // Impacts above MaxSpeed are possible when the ring was already faster than the cap,
            // and clamping turns them into 1.
            form.ImpactStrength = Math.Clamp(impact / module.MaxSpeed, 0f, 1f);
            form.ImpactDirection = change / impact;
            Dirty(uid, form);

            _audio.PlayPredicted(module.ImpactSound, uid, uid);
        }
    }

    [Robust.Shared.Analyzers.SubscribeLocalEvent]
    private void OnPreventCollide(Entity<ModSphereFormComponent> ent, ref PreventCollideEvent args)
    {
        // Anything the ring already knocked aside or drilled through.
        if (ent.Comp.Hits.Contains(args.OtherEntity))
            args.Cancelled = true;
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        if (_pendingDrills.Count == 0)
            return;

        // Charge and damage are applied here, outside the physics step. Drills whose target is
        // gone or whose drill component was removed are dropped without spending charge.
        foreach (var (entity, drillUid, user) in _pendingDrills)
        {
            if (TerminatingOrDeleted(entity) || !_drillQuery.TryComp(drillUid, out var drill))
                continue;

            if (_modSuit.TryGetModuleSuit(drillUid, out var suit))
                _modSuit.TryUseCharge(suit, drill.PowerCost);

            _damageable.TryChangeDamage(entity, drill.Damage, origin: user);
        }

        _pendingDrills.Clear();
    }

    #region Movement

    private bool CanSteer(EntityUid uid)
    {
        // Steering needs the pilot alive, not stunned and not being pulled.
        return _mobState.IsAlive(uid)
            && !HasComp<StunnedComponent>(uid)
            && (!_pullableQuery.TryComp(uid, out var pullable) || !pullable.BeingPulled);
    }

    /// <summary>
    /// Accelerates the ring towards the direction its pilot is holding it in. Steering never raises the
    /// speed past the module's cap, or past the current speed if the ring is already faster.
    /// </summary>
    private void Steer(Entity<ModSphereFormComponent> ent, ModSphereTransformModuleComponent module, float frameTime,
        ref Vector2 velocity)
    {
        if (!ent.Comp.Thrusting || !CanSteer(ent))
            return;

        var offset = ent.Comp.SteerOffset;
        var distance = offset.Length();

        // Holding the cursor on top of the ring just slows it down.
        if (distance < module.BrakeRadius)
        {
            Decelerate(module.BrakeDeceleration * frameTime, ref velocity);
            return;
        }

        // For example, with FullThrustDistance 4 and MinThrust 0.3, a cursor 1 away gives 0.25,
        // which is raised to 0.3. At 8 away the thrust is 1.
        var thrust = Math.Clamp(distance / module.FullThrustDistance, module.MinThrust, 1f);
        var speed = velocity.Length();

        var newVelocity = velocity + offset / distance * module.Acceleration * thrust * frameTime;
        var newSpeed = newVelocity.Length();
        // Steering can turn a ring that is faster than the cap without adding speed or braking it.
        // At speed 12 with MaxSpeed 8, the result is rescaled to 12.
        var maxSpeed = MathF.Max(module.MaxSpeed, speed);

        if (newSpeed > maxSpeed)
            newVelocity *= maxSpeed / newSpeed;

        velocity = newVelocity;
    }

    /// <summary>
    /// Slows the ring by a constant amount per second, scaled by how grippy the ground under it is.
    /// </summary>
    private void ApplyRollingResistance(EntityUid uid, ModSphereTransformModuleComponent module, TransformComponent xform,
        float frameTime, ref Vector2 velocity)
    {
        Decelerate(module.RollingResistance * GetTileFriction(uid, xform) * frameTime, ref velocity);
    }

    private static void Decelerate(float amount, ref Vector2 velocity)
    {
        var speed = velocity.Length();
        // Deceleration never reverses direction and stops at zero. A zero speed takes this branch,
        // so the division is never reached with speed 0.
        velocity = speed <= amount ? Vector2.Zero : velocity * ((speed - amount) / speed);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Friction multiplier of whatever the ring is rolling on. Off-grid the map's modifier is used,
    /// and empty tiles count as 1.
    /// </summary>
    private float GetTileFriction(EntityUid uid, TransformComponent xform)
    {
        // Judged at the ring's centre rather than an arbitrary point on its skin.
        if (!_gridQuery.TryComp(xform.GridUid, out var grid))
            return _frictionQuery.TryComp(xform.MapUid, out var mapFriction) ? mapFriction.Modifier : 1f; // No concept of a "tile".

        // The grid component was found through GridUid, so GridUid is non-null here.
        var tile = _map.GetTileRef(xform.GridUid!.Value, grid, xform.Coordinates);
        if (tile.Tile.IsEmpty)
            return 1f;

        var modifier = 1f;
        var anchored = _map.GetAnchoredEntities((xform.GridUid.Value, grid), tile.GridIndices);
        while (anchored.MoveNext(out var other))
        {
            // Modifiers multiply, so two anchored 0.5 modifiers give 0.25. The ring itself is
            // excluded.
            if (other != uid && _frictionQuery.TryComp(other, out var friction))
                modifier *= friction.Modifier;
        }

        return ((ContentTileDefinition) _tileDefs[tile.Tile.TypeId]).Friction * modifier;
    }

    /// <summary>
    /// Forgets anything the pilot has since moved away from. Returns true if anything was forgotten.
    /// </summary>
    private bool PruneHits(Entity<ModSphereFormComponent> ent, TransformComponent xform)
    {
        if (ent.Comp.Hits.Count == 0)
            return false;

        var position = TransformSystem.GetWorldPosition(xform);

        // Deleted hits are removed before Transform is read. Hits on another map are dropped.
        // Comparing squared lengths avoids a square root.
        return ent.Comp.Hits.RemoveAll(hit =>
        {
            if (TerminatingOrDeleted(hit))
                return true;

            var hitXform = Transform(hit);
            return hitXform.MapID != xform.MapID
                || (TransformSystem.GetWorldPosition(hit) - position).LengthSquared() > HitForgetRange * HitForgetRange;
        }) > 0;
    }

    #endregion

    #region Knockdown

    /// <summary>
    /// Shoves other mobs out of the way and slightly slows the ring with it.
    /// </summary>
    private bool KnockdownMobs(Entity<ModSphereFormComponent> ent, ModSphereTransformModuleComponent module, MapId map,
        Vector2 position, Vector2 direction, ref Vector2 velocity)
    {
        if (velocity.Length() < module.KnockdownSpeed)
            return false;

        var range = module.Radius * 2;
        var hit = false;

        _mobs.Clear();
        _lookup.GetEntitiesInRange(map, position, range, _mobs, LookupFlags.Uncontained | LookupFlags.Contained);

        foreach (var mob in _mobs)
        {
            if (mob.Owner == ent.Owner
                || ent.Comp.Hits.Contains(mob)
                || !_mobState.IsAlive(mob, mob.Comp)
                || _standing.IsDown(mob.Owner))
                continue;

            var toMob = TransformSystem.GetWorldPosition(mob) - position;
            var distance = toMob.Length();

            // The lookup can return mobs outside the circle, so centre distance is checked again.
            if (distance > range)
                continue;

            // `distance > 0.01f` guards against a mob standing on top of the ring.
            if (distance > 0.01f && Vector2.Dot(toMob / distance, direction) < KnockdownCone)
                continue;

            // Once in Hits, the mob passes through the ring via PreventCollide and cannot be
            // knocked down again until it is more than 1.5 away.
            ent.Comp.Hits.Add(mob);
            hit = true;

            _stun.TryKnockdown(mob.Owner, module.KnockdownTime, true, true);
            // Predicted so the hit is heard at once instead of arriving a full round trip late.
            _audio.PlayPredicted(module.KnockdownSound, mob, ent);
            // The slowdown compounds per mob, so two mobs at 0.7 leave 0.49 of the speed.
            velocity *= module.KnockdownSpeedMultiplier;

            // Stamina damage goes to the pilot, with the shoved mob as its source.
            _stamina.TakeStaminaDamage(ent, module.KnockdownStaminaDamage, source: mob);
        }

        return hit;
    }

    #endregion

    #region Drill

    /// <summary>
    /// Slows the ring and damages any physics body in its way. Each body is broken down only once,
    /// for as long as it stays in the ring's path.
    /// </summary>
    private bool Drill(Entity<ModSphereFormComponent> ent, ModSphereTransformModuleComponent module,
        TransformComponent xform, Vector2 position, Vector2 direction, float frameTime, ref Vector2 velocity)
    {
        if (ent.Comp.Drill is not { } drillUid
            || !_drillQuery.TryComp(drillUid, out var drill)
            || !_modSuit.TryGetModuleSuit(drillUid, out var suit))
            return false;

        var speed = velocity.Length();
        if (speed < drill.MinSpeed)
            return false;

        // For example, radius 0.4, speed 5 and a 1/30 s tick give 0.4 + 0.167 + 0.05 ≈ 0.62.
        var reach = module.Radius + speed * frameTime + DrillSkin;
        var hit = false;

        _statics.Clear();
        // The extra 0.5 catches bodies whose centres lie beyond reach while their bounds are
        // inside it. The exact test is the nearest-point check below.
        _lookup.GetEntitiesInRange(xform.MapID, position, reach + 0.5f, _statics, LookupFlags.Static);

        foreach (var phys in _statics)
        {
            if (ent.Comp.Hits.Contains(phys) || !_whitelist.IsWhitelistPass(drill.Whitelist, phys.Owner))
                continue;

            var aabb = _lookup.GetWorldAABB(phys);
            // This is the point of the body's bounds nearest the ring's centre, and the distance
            // is zero when the centre lies inside them.
            if ((Vector2.Clamp(position, aabb.BottomLeft, aabb.TopRight) - position).Length() > reach)
                continue;

            var toPhys = aabb.Center - position;
            if (toPhys.LengthSquared() > 0.0001f
                && Vector2.Dot(Vector2.Normalize(toPhys), direction) < DrillCone)
                continue;

            // Speed spent drilling earlier bodies this tick counts against the rest, so several
            // bodies in a row can't each be crossed at full speed.
            if (speed < drill.MinSpeed)
                break;

            // Charge is only checked here and is spent later in Update, so one tick can queue
            // several drills against the same charge.
            if (!_modSuit.HasCharge(suit, drill.PowerCost))
                break;

            ent.Comp.Hits.Add(phys);
            hit = true;

            // For example, with MinSpeed 2, SpeedCost 2 and a starting speed of 5, the speed falls
            // to 3 and then 1, so a third body stops the loop.
            speed -= drill.SpeedCost;

            velocity = speed <= 0f ? Vector2.Zero : Vector2.Normalize(velocity) * speed;

            // Contacts are rebuilt so the new Hits entry takes effect through PreventCollide in
            // this same solve.
            PhysicsSystem.RegenerateContacts(phys.AsNullable());
            _audio.PlayPredicted(drill.Sound, phys, ent);

            // Event-based damage changes don't work in prediction; the predicted hits above just
            // move the collider out of the way instantly, the real breakdown arrives with the server tick.
            if (_net.IsServer)
                _pendingDrills.Add((phys, drillUid, ent));
        }

        return hit;
    }

    #endregion
}
