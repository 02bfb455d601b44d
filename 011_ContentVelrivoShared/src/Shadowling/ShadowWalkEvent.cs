using Content.Shared.Actions;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Shadowling;
[Serializable, NetSerializable]
public sealed partial class ShadowWalkEvent : InstantActionEvent;
