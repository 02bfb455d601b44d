using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Gangwars.Components;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class StealthPreserveColorComponent : Component
{
    /// <summary>
    /// Can be set from prototype data and is included in the state sent to clients.
    /// </summary>
    [DataField, AutoNetworkedField]
    public float Visibility;
}
