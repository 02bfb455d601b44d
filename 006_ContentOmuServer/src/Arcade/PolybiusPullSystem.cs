/*
 * Each frame, anchored and powered cabinets carrying PolybiusPullComponent pick up mobs that are
 * within range, in front of them and not incapacitated. They turn those mobs to face the cabinet
 * and push them toward a point half a tile in front of it. The mobs caught by any cabinet are
 * gathered in a shared set, and Update then releases every mob still marked with
 * PolybiusPulledComponent that no cabinet caught this frame. Because the release pass reads that
 * set, all cabinets must be processed before it.
 */
using System.Linq;
using System.Numerics;
using Content.Server.Power.EntitySystems;
using Content.Shared.Atmos.Components;
using Content.Shared.CombatMode;
using Content.Shared.Interaction;
using Content.Shared.Mobs.Components;
using Content.Shared.Mobs.Systems;
using Content.Shared.Movement.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Map;
using Robust.Shared.Maths;
using Robust.Shared.Physics.Components;
using Robust.Shared.Physics.Systems;

namespace Content.Omu.Server.Arcade;

public sealed class PolybiusPullSystem : EntitySystem
{
    /// <summary>
    /// Reused lookup buffer, cleared before each cabinet's range query.
    /// </summary>
    private readonly HashSet<Entity<MobStateComponent>> _nearby = new();
    /// <summary>
    /// Filled by PullInFront during the cabinet loop and read by the release pass. A mob caught by
    /// two cabinets is stored once.
    /// </summary>
    private readonly HashSet<EntityUid> _caught = new();
    /// <summary>
    /// Releases are collected first and applied after the query loop, so components are not removed
    /// while their enumerator is still walking them.
    /// </summary>
    private readonly List<Entity<PolybiusPulledComponent>> _released = new();

    [Dependency] private readonly SharedCombatModeSystem _combatMode = default!;
    [Dependency] private readonly EntityLookupSystem _lookup = default!;
    [Dependency] private readonly MobStateSystem _mobState = default!;
    [Dependency] private readonly SharedPhysicsSystem _physics = default!;
    [Dependency] private readonly PowerReceiverSystem _power = default!;
    [Dependency] private readonly RotateToFaceSystem _rotateToFace = default!;
    [Dependency] private readonly SharedTransformSystem _transform = default!;

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        // Cleared before any cabinet runs, so only this frame's catches keep a mob held.
        _caught.Clear();
        var pullers = EntityQueryEnumerator<PolybiusPullComponent, TransformComponent>();
        while (pullers.MoveNext(out var uid, out var cabinet, out var xform))
        {
            // An unanchored or unpowered cabinet catches nothing, so anything it held falls
            // through to release below.
            if (!xform.Anchored)
                continue;

            if (_power.IsPowered(uid))
                PullInFront((uid, cabinet, xform), frameTime);
        }

        _released.Clear();
        var pulled = EntityQueryEnumerator<PolybiusPulledComponent>();
        while (pulled.MoveNext(out var uid, out var component))
        {
            if (!_caught.Contains(uid))
                _released.Add((uid, component));
        }

        foreach (var entity in _released)
        {
            Release(entity);
        }
    }

    private void PullInFront(Entity<PolybiusPullComponent, TransformComponent> cabinet, float frameTime)
    {
        var xform = cabinet.Comp2;
        // The cabinet's rotation is snapped to a cardinal direction and turned into a unit grid
        // step.
        var dir = xform.LocalRotation.GetCardinalDir().ToIntVec();
        var cabinetPos = _transform.GetWorldPosition(xform);
        // The target point sits half a tile from the cabinet's origin along that step. direction
        // is the world vector from the cabinet to that point, roughly 0.5 long.
        var tilePos = xform.Coordinates.Offset(new Vector2(dir.X, dir.Y) * 0.5f);
        var tileWorldPos = _transform.ToMapCoordinates(tilePos).Position;
        var direction = tileWorldPos - cabinetPos;

        _nearby.Clear();
        _lookup.GetEntitiesInRange(xform.Coordinates, cabinet.Comp1.Range, _nearby);
        foreach (var mob in _nearby.Where(mob => !_mobState.IsIncapacitated(mob, mob.Comp)))
        {
            var mobXform = Transform(mob);
            var mobPos = _transform.GetWorldPosition(mobXform);
            var toMob = mobPos - cabinetPos;
            // The lookup is filtered again by centre-to-centre distance. For the front test,
            // direction is about 0.5 long, so 0.25 requires the mob to be at least half a tile
            // ahead along the facing axis: 1 tile straight ahead gives 0.5 and passes, while
            // directly beside gives 0 and fails.
            if (toMob.Length() > cabinet.Comp1.Range)
                continue;

            // Only pull mobs that are in front of the cabinet.
            if (Vector2.Dot(toMob, direction) < 0.25f)
                continue;

            // The mob counts as caught, is kept from release and is turned to face the cabinet,
            // even if one of the checks below skips the push.
            _caught.Add(mob);
            HoldFacing(mob, cabinetPos);

            if (TryComp<MovedByPressureComponent>(mob, out var pressure) && !pressure.Enabled)
                continue;

            if (!TryComp<PhysicsComponent>(mob, out var physics))
                continue;

            var pull = tileWorldPos - mobPos;
            // No push is applied within 0.1 units of the target (0.01 squared), which also keeps
            // Normalize away from a zero-length vector.
            if (pull.LengthSquared() < 0.01f)
                continue;

            // Scaling by mass gives every mob the same velocity change of Acceleration per second.
            // For example, Acceleration 5 at a frameTime of 1/30 s adds about 0.17 per frame.
            var impulse = Vector2.Normalize(pull) * cabinet.Comp1.Acceleration * physics.Mass * frameTime;
            _physics.ApplyLinearImpulse(mob, impulse, body: physics);
        }
    }

    private void HoldFacing(EntityUid mob, Vector2 cabinetPos)
    {
        var pulled = EnsureComp<PolybiusPulledComponent>(mob);

        // AddedNoRotate is set only when this system added NoRotateOnMove, so a component the mob
        // already had is left alone on release.
        if (!HasComp<NoRotateOnMoveComponent>(mob))
        {
            AddComp<NoRotateOnMoveComponent>(mob);
            pulled.AddedNoRotate = true;
        }

        _rotateToFace.TryFaceCoordinates(mob, cabinetPos);
    }

    private void Release(Entity<PolybiusPulledComponent> entity)
    {
        // A mob in combat mode keeps NoRotateOnMove. The marker is removed either way, so
        // AddedNoRotate is lost and the component is not revisited later.
        if (entity.Comp.AddedNoRotate && !_combatMode.IsInCombatMode(entity))
            RemComp<NoRotateOnMoveComponent>(entity);

        RemComp(entity, entity.Comp);
    }
}
