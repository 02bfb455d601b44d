using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Gives the wearer a chameleon, whilst this is worn.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ModChameleonModuleComponent : Component
{
    /// <summary>
    /// Required; the components given to the wearer.
    /// </summary>
    [DataField(required: true)]
    public ComponentRegistry Components = new();

    /// <summary>
    /// True while the wearer currently holds Components.
    /// </summary>
    [ViewVariables]
    public bool Granted;
}
