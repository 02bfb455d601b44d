using Content.Shared.Actions;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.MantisBlades;

[Serializable, NetSerializable]
public sealed partial class ToggleMantisBladeEvent : InstantActionEvent
{
}
