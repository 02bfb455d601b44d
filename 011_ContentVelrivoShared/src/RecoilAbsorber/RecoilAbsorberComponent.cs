using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.RecoilAbsorber;

/// <summary>
/// Component that indicates an item reduces recoil
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class RecoilAbsorberComponent : Component
{
    /// <summary>
    /// How much this item absorbs recoil.
    /// </summary>
    [DataField, AutoNetworkedField]
    public float Modifier = 0.3f;
}

/// <summary>
/// Component on the arm itself for recoil absorption
/// </summary>
[RegisterComponent]
[NetworkedComponent]
public sealed partial class RecoilAbsorberArmComponent : Component
{
    /// <summary>
    /// How much recoil is reduced
    /// </summary>
    [DataField]
    public float Modifier = 0.3f;
}
