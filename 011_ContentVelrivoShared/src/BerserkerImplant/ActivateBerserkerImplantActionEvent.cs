using Content.Shared.Actions;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.BerserkerImplant;

[Serializable, NetSerializable]
public sealed partial class ActivateBerserkerImplantActionEvent : InstantActionEvent
{
}
