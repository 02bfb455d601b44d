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
}

namespace Robust.Shared.Physics.Components
{
    [RegisterComponent]
    public sealed partial class PhysicsComponent : Component
    {
        public Vector2 LinearVelocity;
        public bool Predict;
        public BodyStatus BodyStatus;

        /// <summary>The collision layers the body is on (the content's collision group flags).</summary>
        [DataField]
        public int CollisionLayer;

        [DataField]
        public bool CanCollide = true;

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

        public override void Update(float frameTime)
        {
            var xforms = GetEntityQuery<TransformComponent>();
            var query = EntityQueryEnumerator<PhysicsComponent>();
            while (query.MoveNext(out var uid, out var body))
            {
                if (body.LinearVelocity != Vector2.Zero && xforms.TryGetComponent(uid, out var xform) && !xform.Anchored)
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

        public virtual void UpdateBeforeSolve(bool prediction, float frameTime) { }
        public virtual void UpdateAfterSolve(bool prediction, float frameTime) { }

        public override void Update(float frameTime) => UpdateBeforeSolve(false, frameTime);
    }
}

namespace Robust.Shared.Physics.Shapes
{
    internal static class NamespaceMarker;
}
