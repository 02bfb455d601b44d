using Robust.Shared.Serialization;
using Content.Shared.DoAfter;

namespace Content.Velrivo.Shared.Xenobiology;

[Serializable, NetSerializable]
public sealed partial class EatCorpseDoAfterEvent : SimpleDoAfterEvent;
