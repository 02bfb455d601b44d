using Content.Shared.DoAfter;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Wraith.Events;

[Serializable, NetSerializable]
public sealed partial class EatFilthDoAfterEvent : SimpleDoAfterEvent;
