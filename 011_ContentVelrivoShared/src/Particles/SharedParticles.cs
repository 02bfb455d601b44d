/*
 * Defines serializable keyframe records for colour and Vector2 curves, each pairing a float Time
 * with a value, plus a burst record pairing a TimeSpan with a particle count.
 */
using System.Numerics;
using Robust.Shared.Maths;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

// ReSharper disable once CheckNamespace
namespace Content.Velrivo.Shared.Particles;

[DataRecord]
public partial record struct ColorCurveKey
{
    public ColorCurveKey() { }

    [DataField(required: true)]
    public float Time { get; private set; } = 0f;

    [DataField(required: true)]
    public Color Color { get; private set; } = default;
}

[DataRecord]
public partial record struct Vector2CurveKey
{
    public Vector2CurveKey() { }

    [DataField(required: true)]
    public float Time { get; private set; } = 0f;

    [DataField(required: true)]
    public Vector2 Value { get; private set; } = Vector2.Zero;
}

[DataRecord]
public partial record struct ParticleBurstData
{
    public ParticleBurstData() { }

    [DataField]
    public TimeSpan Time { get; private set; } = TimeSpan.Zero;

    /// <summary>
    /// Defaults to 10 when the struct is built with new(); default(ParticleBurstData) skips field
    /// initializers and leaves Count at 0.
    /// </summary>
    [DataField]
    public int Count { get; private set; } = 10;
}
