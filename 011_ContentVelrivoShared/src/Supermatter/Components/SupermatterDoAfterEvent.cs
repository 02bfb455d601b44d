using Content.Shared.DoAfter;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Supermatter.Components;

/// <summary>
/// Basic doAfterEvent for Supermatter
/// </summary>
[Serializable, NetSerializable]
public sealed partial class SupermatterDoAfterEvent : SimpleDoAfterEvent;
