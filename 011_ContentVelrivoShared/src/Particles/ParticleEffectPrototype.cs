using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.Particles;

/// <summary>
/// A particle effect: its colour and size over time and its bursts.
/// </summary>
[Prototype]
public sealed class ParticleEffectPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;

    [DataField]
    public List<ColorCurveKey> Color = new();

    [DataField]
    public List<Vector2CurveKey> Size = new();
}
