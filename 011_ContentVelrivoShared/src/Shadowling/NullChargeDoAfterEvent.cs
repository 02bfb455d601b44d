using Content.Shared.DoAfter;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Shadowling;

[Serializable, NetSerializable]
public sealed partial class NullChargeDoAfterEvent : SimpleDoAfterEvent;
