// Stand-in for the base game's blurry vision: Content.Shared.Eye.Blinding.
using Content.Shared.Eye.Blinding.Components;

namespace Content.Shared.Eye.Blinding.Components
{
    [RegisterComponent]
    public sealed partial class BlurryVisionComponent : Component
    {
        [ViewVariables]
        public float Magnitude;
    }
}

namespace Content.Shared.Eye.Blinding.Systems
{
    [ByRefEvent]
    public record struct GetBlurEvent(float Blur);

    public sealed class BlurryVisionSystem : EntitySystem
    {
        /// <summary>Asks the entity's components for their blur and keeps the sum, or drops the component at none.</summary>
        public void UpdateBlurMagnitude(EntityUid uid)
        {
            var ev = new GetBlurEvent(0f);
            RaiseLocalEvent(uid, ref ev);
            if (ev.Blur <= 0f)
            {
                RemComp<BlurryVisionComponent>(uid);
                return;
            }

            var blurry = EnsureComp<BlurryVisionComponent>(uid);
            blurry.Magnitude = ev.Blur;
            Dirty(uid, blurry);
        }
    }
}
