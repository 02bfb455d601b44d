using Content.Shared.Atmos;
using Robust.Shared.GameStates;

namespace Content.Omu.Shared.Audio;

/// <summary>
/// Set on a player to track the air pressure they hear sounds at.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class HearingPressureComponent : Component
{
    /// <summary>
    /// Only the owning player's client receives this state; no other client is sent this pressure.
    /// </summary>
    public override bool SendOnlyToOwner => true;

    /// <summary>
    /// The pressure that is currently being heard.
    /// </summary>
    [ViewVariables, AutoNetworkedField]
    public float Pressure = Atmospherics.OneAtmosphere;
}
