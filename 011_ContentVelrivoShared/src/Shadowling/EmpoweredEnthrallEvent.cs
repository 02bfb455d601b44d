using Content.Shared.Actions;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Shadowling;

/// <summary>
/// Used after a Shadowling thralls someone to get enough psy to become a mindswapped Shadowling,
/// swapping minds with the newly thralled entity.
/// </summary>
[Serializable, NetSerializable]
public sealed partial class EmpoweredEnthrallEvent : EntityTargetActionEvent
{
}
