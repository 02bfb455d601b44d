using Content.Shared.Actions;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Changeling.Actions;

[Serializable, NetSerializable]
public sealed partial class ToggleDartGunEvent : InstantActionEvent;
