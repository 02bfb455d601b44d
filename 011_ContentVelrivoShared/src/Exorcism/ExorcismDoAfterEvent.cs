using Content.Shared.DoAfter;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Exorcism;

/// <summary>
/// Do-After for Exorcising a mob
/// </summary>
[Serializable, NetSerializable]
public sealed partial class ExorcismDoAfterEvent : SimpleDoAfterEvent;
