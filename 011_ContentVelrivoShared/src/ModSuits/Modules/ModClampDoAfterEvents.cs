/*
 * Declares two networked do-after events: a grab event with no payload, and a drop event that
 * carries the network coordinates it applies to.
 */
using Content.Velrivo.Shared.ModSuits.Systems;
using Content.Shared.DoAfter;
using Robust.Shared.GameStates;
using Robust.Shared.Map;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[Serializable, NetSerializable]
public sealed partial class ModClampGrabDoAfterEvent : SimpleDoAfterEvent;

[Serializable, NetSerializable]
public sealed partial class ModClampDropDoAfterEvent : DoAfterEvent
{
    [DataField(required: true)]
    public NetCoordinates Coordinates { get; private set; }

    /// <summary>
    /// Private parameterless constructor for serialization, which fills the required Coordinates
    /// field.
    /// </summary>
    private ModClampDropDoAfterEvent()
    {
    }

    public ModClampDropDoAfterEvent(NetCoordinates coordinates)
    {
        Coordinates = coordinates;
    }

    public override DoAfterEvent Clone() => this;
}
