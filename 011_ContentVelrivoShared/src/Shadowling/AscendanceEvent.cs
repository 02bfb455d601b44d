using Content.Shared.Actions;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Shadowling;

/// <summary>
/// Used on the Ascendance action.
/// </summary>
[Serializable, NetSerializable]
public sealed partial class AscendanceEvent : InstantActionEvent
{
}
