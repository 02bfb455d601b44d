using Content.Shared.Actions;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom.Prototype;

namespace Content.Velrivo.Shared.OfficeChair;

public sealed partial class RocketChairBoostActionEvent : WorldTargetActionEvent;
