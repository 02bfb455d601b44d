using Content.Shared.DoAfter;

using Robust.Shared.Serialization;
using Robust.Shared.Serialization.TypeSerializers.Implementations;

namespace Content.Velrivo.Shared.Emag;

/// <summary>
///     DoAfter event that fires when the Emag has been used on a emergency shuttle console.
/// </summary>
[Serializable, NetSerializable]
public sealed partial class EmergencyShuttleConsoleEmagDoAfterEvent : SimpleDoAfterEvent;
