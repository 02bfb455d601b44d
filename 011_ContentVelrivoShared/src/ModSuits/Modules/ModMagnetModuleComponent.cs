using Content.Shared.Whitelist;
using Robust.Shared.Audio;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// A modsuit module that pulls in or throws items nearby the wearer.
/// </summary>
[RegisterComponent]
[NetworkedComponent]
public sealed partial class ModMagnetModuleComponent : Component
{
    /// <summary>
    /// Whitelist for valid pickup/pull items.
    /// </summary>
    [DataField]
    public EntityWhitelist? Whitelist;

    /// <summary>
    /// Range around the user which will be checked for items to pull.
    /// </summary>
    [DataField]
    public float PickRange = 0.75f;

    /// <summary>
    /// Pulling speed for the active function.
    /// </summary>
    [DataField]
    public float PullSpeed = 8f;

    /// <summary>
    /// Range around the user to launch.
    /// </summary>
    [DataField]
    public float LaunchRange = 7f;

    /// <summary>
    /// How fast to launch items.
    /// </summary>
    [DataField]
    public float LaunchSpeed = 12f;

    /// <summary>
    /// Sound the magnet module plays when used.
    /// </summary>
    [DataField]
    public SoundSpecifier Sound =
        new SoundPathSpecifier("/Audio/_Velrivo/Items/Modsuit/gravhit.ogg");
}
