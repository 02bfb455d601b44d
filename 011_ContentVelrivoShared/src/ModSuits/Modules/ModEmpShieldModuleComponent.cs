using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent]
public sealed partial class ModEmpShieldModuleComponent : Component
{
    /// <summary>
    /// Whether the module has to be active for the shield to work.
    /// </summary>
    [DataField]
    public bool RequireActive = true;
}
