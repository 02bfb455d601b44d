using Content.Shared.Actions;
using Content.Shared.DoAfter;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Body;

public sealed partial class BodyPartBurstEvent : InstantActionEvent
{
}

/// <summary>
/// Used for body part burst doafter
/// </summary>
[Serializable, NetSerializable]
public sealed partial class BurstDoAfterEvent : SimpleDoAfterEvent
{

}
