using Content.Shared.DoAfter;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.LimbGnawing;

[Serializable, NetSerializable]
public sealed partial class LimbGnawDoAfterEvent : SimpleDoAfterEvent;
