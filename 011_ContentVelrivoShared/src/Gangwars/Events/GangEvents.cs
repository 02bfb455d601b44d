/*
 * Declares gang action events: two payload-free instant actions, and a networked, serializable
 * do-after event that carries a spray can's click location and gang colour once the delay
 * completes.
 */
using Content.Shared.Actions;
using Content.Shared.DoAfter;
using Robust.Shared.GameStates;
using Robust.Shared.Map;
using Robust.Shared.Maths;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Gangwars.Events;

public sealed partial class GangMemberToggleOverlayEvent : InstantActionEvent;

public sealed partial class GangLeaderSummonLockerEvent: InstantActionEvent;

[NetSerializable, Serializable]
public sealed partial class GangSprayCanDoAfterEvent: SimpleDoAfterEvent
{
    /// <summary>
    /// Stored as NetCoordinates so the clicked position can be sent over the network.
    /// </summary>
    [DataField]
    public NetCoordinates ClickLocation;

    [DataField]
    public Color Gang;
}
