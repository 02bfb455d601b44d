using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// This component is used for checking whether the owner of the modsuit is cloaked.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModCloakedComponent : Component
{
    /// <summary>
    /// The cloaking module linked to this wearer; synced to clients through the generated component
    /// state.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? Module;
}
