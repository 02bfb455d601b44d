/*
 * Networked, data-only component that holds one prototype-settable setting for the blocking side:
 * the sound to use.
 */
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Weapons.ThrowableBlocker;

/// <summary>
///     Blocks thrown objects, plays sound, etc.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ThrowableBlockerComponent : Component
{
    /// <summary>
    /// Nullable, so when it is left unset no sound is configured.
    /// </summary>
    [DataField]
    public SoundSpecifier? BlockSound;
}
