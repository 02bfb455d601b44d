using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.GameObjects;
using Robust.Shared.Maths;

namespace Content.Velrivo.Shared.Particles;

/// <summary>
/// Adds particle effect on thrown item
/// </summary>
[RegisterComponent]
public sealed partial class ParticleOnThrownComponent : Component
{
    /// <summary>
    /// What particle effect to play when thrown
    /// </summary>
    [DataField(required: true)]
    public ProtoId<ParticleEffectPrototype> Effect;

    /// <summary>
    /// Optional color to use for the effect instead of its own
    /// </summary>
    [DataField]
    public Color? ColorOverride;
}
