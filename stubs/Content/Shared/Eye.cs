// Stand-in for the base game's blurry vision, blindness and eye protection: Content.Shared.Eye.Blinding.
using Content.Shared.Eye.Blinding.Components;

namespace Content.Shared.Eye.Blinding.Components
{
    [RegisterComponent]
    public sealed partial class BlurryVisionComponent : Component
    {
        [ViewVariables]
        public float Magnitude;
    }

    [RegisterComponent]
    public sealed partial class BlindableComponent : Component
    {
        [ViewVariables]
        public bool IsBlind;
    }

    /// <summary>A tool that hurts unprotected eyes while Toggled, for StatusEffectTime.</summary>
    [RegisterComponent]
    public sealed partial class RequiresEyeProtectionComponent : Component
    {
        [DataField]
        public bool Toggled;

        [DataField]
        public TimeSpan StatusEffectTime;
    }
}

namespace Content.Shared.Eye.Blinding.Systems
{
    [ByRefEvent]
    public record struct GetBlurEvent(float Blur);

    /// <summary>Raised on someone to sum the eye protection they wear.</summary>
    public sealed class GetEyeProtectionEvent : EntityEventArgs
    {
        public TimeSpan Protection;
    }

    /// <summary>Hurts unprotected eyes (named for event order only).</summary>
    public sealed class EyeProtectionSystem : EntitySystem;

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
