// Stand-in for the base game's jittering: Content.Shared.Jittering (how hard and until when an entity shakes).
namespace Content.Shared.Jittering
{
    using Robust.Shared.Timing;

    [RegisterComponent]
    public sealed partial class JitteringComponent : Component
    {
        public float Amplitude;
        public float Frequency;
        public TimeSpan EndTime;
    }

    public sealed class SharedJitteringSystem : EntitySystem
    {
        [Dependency] private readonly IGameTiming _timing = default!;

        public void DoJitter(EntityUid uid, TimeSpan time, bool refresh, float amplitude = 10f, float frequency = 4f, bool forceValueChange = false)
        {
            var jitter = EnsureComp<JitteringComponent>(uid);
            var end = _timing.CurTime + time;
            jitter.EndTime = refresh || end > jitter.EndTime ? end : jitter.EndTime;
            // forceValueChange is ignored, so amplitude and frequency are always overwritten here,
            // unlike the base game, which otherwise only raises them.
            jitter.Amplitude = amplitude;
            jitter.Frequency = frequency;
        }
    }
}
