using Content.Shared.DoAfter;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Religion.Nullrod;

[Serializable, NetSerializable]
public sealed partial class RecallPrayDoAfterEvent : SimpleDoAfterEvent;
