using Content.Shared.Actions;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Vehicles;

[Serializable, NetSerializable]
[DataDefinition]
public sealed partial class ForkliftActionEvent : EntityTargetActionEvent
{
}

[Serializable, NetSerializable]
[DataDefinition]
public sealed partial class UnforkliftActionEvent : InstantActionEvent
{
}
