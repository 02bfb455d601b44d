using Content.Shared.Actions;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Overlays;

[Serializable, NetSerializable]
public sealed partial class ToggleThermalVisionEvent : InstantActionEvent;
