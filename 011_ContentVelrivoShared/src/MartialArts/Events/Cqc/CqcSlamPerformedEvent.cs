using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.MartialArts.Events.Cqc;

[NetSerializable, Serializable, DataDefinition]
public sealed partial class CqcSlamPerformedEvent : EntityEventArgs;
