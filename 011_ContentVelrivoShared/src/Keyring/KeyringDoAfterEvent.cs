using Content.Shared.DoAfter;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Keyring;

/// <summary>
/// Event that is called on DoAfter use of the keyring. Used to select key to use.
/// </summary>
[Serializable, NetSerializable]
public sealed partial class KeyringDoAfterEvent : SimpleDoAfterEvent;
