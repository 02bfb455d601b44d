/*
 * One serializable pulse of a jiggle emote, made of a delay and a two-dimensional impulse.
 */
using System.Numerics;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Jiggle;

[Serializable, NetSerializable, DataDefinition]
public sealed partial class JigglePulse
{
    /// <summary>
    /// Optional, so it stays zero when omitted.
    /// </summary>
    [DataField]
    public float Delay;

    [DataField(required: true)]
    public Vector2 Impulse;
}
