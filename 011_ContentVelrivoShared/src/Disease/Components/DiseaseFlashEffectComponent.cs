/*
 * Registers a scaling disease effect whose flash settings prototypes can override through data
 * fields.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Disease.Components;

[RegisterComponent]
public sealed partial class DiseaseFlashEffectComponent : ScalingDiseaseEffect
{
    /// <summary>
    /// Nullable, so a prototype may leave the stun unset.
    /// </summary>
    [DataField]
    public TimeSpan? StunDuration;

    [DataField]
    public TimeSpan Duration = TimeSpan.FromSeconds(2);

    [DataField]
    public float SlowTo = 0.8f;
}
