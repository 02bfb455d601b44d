using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Locks the modsuit to the DNA of its lock owner.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModDnaLockModuleComponent : Component
{
    /// <summary>
    /// The DNA of the current lock owner, if any.
    /// </summary>
    [DataField, AutoNetworkedField]
    public string? LockedDna;

    /// <summary>
    /// Sound to play when access is denied.
    /// </summary>
    [DataField]
    public SoundSpecifier? Sound = new SoundPathSpecifier("/Audio/Machines/id_swipe.ogg");
}
