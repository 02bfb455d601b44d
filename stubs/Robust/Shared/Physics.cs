// Stand-in for the engine's physics: Robust.Shared.Physics.*. Bodies keep a velocity that is integrated into their position each tick, between the virtual controllers' before- and after-solve, and slide along static bodies.
using System.Numerics;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Physics.Components;
using Robust.Shared.Physics.Controllers;
using Robust.Shared.Physics.Events;
using Robust.Shared.Map;

namespace Robust.Shared.Physics
{
    public enum BodyStatus : byte
    {
        OnGround,
        InAir,
    }

    public enum BodyType : byte
    {
        Static,
        Kinematic,
        Dynamic,
        KinematicController,
    }
}

namespace Robust.Shared.Physics.Components
{
    [RegisterComponent]
    public sealed partial class PhysicsComponent : Component
    {
        /// <summary>How much the body's shapes are scaled from their prototype.</summary>
        public float FixtureScale = 1f;

        public Vector2 LinearVelocity;
        public float AngularVelocity;
        public bool Predict;
        public BodyStatus BodyStatus;

        /// <summary>The collision layers the body is on (the content's collision group flags).</summary>
        [DataField]
        public int CollisionLayer;

        [DataField]
        public bool CanCollide = true;

        [DataField]
        public BodyType BodyType = BodyType.Dynamic;

        [DataField]
        public float Mass = 1f;
    }
}

namespace Robust.Shared.Physics.Systems
{
    public class SharedPhysicsSystem : EntitySystem
    {
        [Dependency] private readonly SharedTransformSystem _transform = default!;

        public override void Initialize()
        {
            UpdatesAfter.Add(typeof(VirtualController));
        }

        /// <summary>Scales the body's shapes.</summary>
        public void ScaleFixtures(EntityUid uid, float factor)
        {
            if (TryComp(uid, out PhysicsComponent? body))
                body.FixtureScale *= factor;
        }

        public void SetLinearVelocity(EntityUid uid, Vector2 velocity, bool dirty = true, bool wakeBody = true, object? manager = null, PhysicsComponent? body = null)
        {
            if (!Resolve(uid, ref body))
                return;
            body.LinearVelocity = velocity;
            if (dirty)
                Dirty(uid, body);
        }

        /// <summary>Changes the body's velocity by the impulse over its mass.</summary>
        public void ApplyLinearImpulse(EntityUid uid, Vector2 impulse, object? manager = null, PhysicsComponent? body = null)
        {
            if (Resolve(uid, ref body) && body.Mass > 0f)
                body.LinearVelocity += impulse / body.Mass;
        }

        public void SetAngularVelocity(EntityUid uid, float value, bool dirty = true, object? manager = null, PhysicsComponent? body = null)
        {
            if (Resolve(uid, ref body, false))
                body.AngularVelocity = value;
        }

        public void SetBodyStatus(EntityUid uid, PhysicsComponent body, BodyStatus status, bool dirty = true) => body.BodyStatus = status;

        /// <summary>Prediction is the client's; the server has nothing to recompute.</summary>
        public void UpdateIsPredicted(EntityUid? uid, PhysicsComponent? body = null) { }

        /// <summary>Touches are found afresh each step here, so there is nothing to rebuild.</summary>
        public void RegenerateContacts(Entity<PhysicsComponent?> ent) { }

        /// <summary>The body's velocity plus that of each parent body it rides on.</summary>
        public Vector2 GetMapLinearVelocity(EntityUid uid)
        {
            var velocity = Vector2.Zero;
            for (var cur = uid; cur.IsValid(); cur = Transform(cur).ParentUid)
            {
                if (TryComp(cur, out PhysicsComponent? body))
                    velocity += body.LinearVelocity;
            }

            return velocity;
        }

        /// <summary>
        /// Moves each body by its velocity; where a step would run into a static body, the blocked axis of the step
        /// and of the velocity is dropped and the rest taken, so a body slides along what it meets. Then runs the
        /// controllers' after-solve.
        /// </summary>
        public override void Update(float frameTime)
        {
            var xforms = GetEntityQuery<TransformComponent>();
            var query = EntityQueryEnumerator<PhysicsComponent>();
            while (query.MoveNext(out var uid, out var body))
            {
                if (body.LinearVelocity == Vector2.Zero || body.BodyType == BodyType.Static || !xforms.TryGetComponent(uid, out var xform) || xform.Anchored)
                    continue;
                var step = body.LinearVelocity * frameTime;
                if (body.CanCollide && Collides(uid, xform, step))
                {
                    var (x, y) = (step with { Y = 0f }, step with { X = 0f });
                    if (Collides(uid, xform, x))
                        (x, body.LinearVelocity.X) = (Vector2.Zero, 0f);
                    if (Collides(uid, xform, x + y))
                        (y, body.LinearVelocity.Y) = (Vector2.Zero, 0f);
                    step = x + y;
                }

                xform.LocalPosition += step;
            }

            foreach (var controller in EntityManager.EntitySysManager.AllSystems.OfType<VirtualController>())
                controller.UpdateAfterSolve(false, frameTime);
        }

        /// <summary>
        /// Whether the step brings the moving body's box (0.35 from its centre, narrower than a tile) onto a static
        /// body's tile-sized box it was clear of; either side may prevent the touch.
        /// </summary>
        private bool Collides(EntityUid uid, TransformComponent xform, Vector2 step)
        {
            if (xform.MapID == MapId.Nullspace)
                return false;
            var from = _transform.GetWorldPosition(uid);
            static bool Overlap(Vector2 a, Vector2 b) => MathF.Abs(a.X - b.X) < 0.85f && MathF.Abs(a.Y - b.Y) < 0.85f;
            var statics = EntityQueryEnumerator<PhysicsComponent, TransformComponent>();
            while (statics.MoveNext(out var other, out var body, out var otherXform))
            {
                if (body.BodyType != BodyType.Static || !body.CanCollide || other == uid || otherXform.MapID != xform.MapID)
                    continue;
                var at = _transform.GetWorldPosition(other);
                if (!Overlap(from + step, at) || Overlap(from, at))
                    continue;
                var ours = new PreventCollideEvent(uid, other);
                RaiseLocalEvent(uid, ref ours);
                var theirs = new PreventCollideEvent(other, uid);
                RaiseLocalEvent(other, ref theirs);
                if (!ours.Cancelled && !theirs.Cancelled)
                    return true;
            }

            return false;
        }
    }
}

namespace Robust.Shared.Physics.Controllers
{
    /// <summary>Sets velocities each tick before the physics step.</summary>
    public abstract class VirtualController : EntitySystem
    {
        [Dependency] protected readonly Robust.Shared.Physics.Systems.SharedPhysicsSystem PhysicsSystem = default!;
        [Dependency] protected readonly SharedTransformSystem TransformSystem = default!;

        public virtual void UpdateBeforeSolve(bool prediction, float frameTime) { }
        public virtual void UpdateAfterSolve(bool prediction, float frameTime) { }

        public override void Update(float frameTime) => UpdateBeforeSolve(false, frameTime);
    }
}

namespace Robust.Shared.Physics.Events
{
    /// <summary>Raised on each of two bodies when they start to touch.</summary>
    [ByRefEvent]
    public readonly record struct StartCollideEvent(EntityUid OurEntity, EntityUid OtherEntity);
}

namespace Robust.Shared.Physics.Shapes
{
    internal static class NamespaceMarker;
}

namespace Robust.Shared.Physics.Events
{
    /// <summary>Raised on a body about to touch another; cancelled, the two pass through each other.</summary>
    [ByRefEvent]
    public record struct PreventCollideEvent(EntityUid OurEntity, EntityUid OtherEntity)
    {
        public bool Cancelled;
    }
}
