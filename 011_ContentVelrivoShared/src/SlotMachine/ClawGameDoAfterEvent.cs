using Content.Shared.DoAfter;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.SlotMachine;

[Serializable, NetSerializable]
public sealed partial class ClawGameDoAfterEvent : SimpleDoAfterEvent;
