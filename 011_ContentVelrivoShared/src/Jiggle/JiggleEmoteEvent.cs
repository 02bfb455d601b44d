/*
 * Network-serializable entity event that carries the list of pulses for a jiggle emote.
 */
using Robust.Shared.Collections;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Jiggle;

[Serializable, NetSerializable, DataDefinition]
public sealed partial class JiggleEmoteEvent : EntityEventArgs
{
    /// <summary>
    /// Data definitions must supply this list.
    /// </summary>
    [DataField(required: true)]
    public List<JigglePulse> Pulses = new();
}
