/*
 * Serializable record pairing a float time with a float value, both read from data fields.
 */
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Particles;

[DataRecord]
public partial record struct ParticleCurveKey
{
    [DataField]
    public float Time { get; private set; }

    [DataField]
    public float Value { get; private set; }
}
