using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Makes the wearer a loudspeaker holder while the module is on.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ModLoudspeakerModuleComponent : Component
{
    /// <summary>
    /// The wearer the module is registered with, while it is on.
    /// </summary>
    [DataField]
    public EntityUid? User;
}
