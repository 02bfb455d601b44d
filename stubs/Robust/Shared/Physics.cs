// Stand-in for the engine's physics: Robust.Shared.Physics.*. Bodies keep a velocity that is integrated into their position each tick, after the virtual controllers.
using System.Numerics;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Physics.Components;
using Robust.Shared.Physics.Controllers;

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
        public override void Initialize()
        {
            UpdatesAfter.Add(typeof(VirtualController));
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

        public override void Update(float frameTime)
        {
            var xforms = GetEntityQuery<TransformComponent>();
            var query = EntityQueryEnumerator<PhysicsComponent>();
            while (query.MoveNext(out var uid, out var body))
            {
                if (body.LinearVelocity != Vector2.Zero && body.BodyType != BodyType.Static && xforms.TryGetComponent(uid, out var xform) && !xform.Anchored)
                    xform.LocalPosition += body.LinearVelocity * frameTime;
            }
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
