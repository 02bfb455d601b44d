// Stand-in for the engine's spawners: Robust.Shared.Spawners (an entity deleted after its lifetime).
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Robust.Shared.Spawners
{
    [RegisterComponent]
    public sealed partial class TimedDespawnComponent : Component
    {
        /// <summary>Seconds left before deletion.</summary>
        [DataField]
        public float Lifetime = 5f;
    }

    public sealed class TimedDespawnSystem : EntitySystem
    {
        public override void Update(float frameTime)
        {
            var query = EntityQueryEnumerator<TimedDespawnComponent>();
            while (query.MoveNext(out var uid, out var despawn))
            {
                despawn.Lifetime -= frameTime;
                if (despawn.Lifetime <= 0)
                    QueueDel(uid);
            }
        }
    }
}
