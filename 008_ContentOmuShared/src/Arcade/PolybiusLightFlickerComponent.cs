using Robust.Shared.GameStates;

namespace Content.Omu.Shared.Arcade;

/// <summary>
/// Makes the lights around the entity flicker until <see cref="EndTime"/>, set by the Polybius attacks.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class PolybiusLightFlickerComponent : Component
{
    /// <summary>How long a flicker lasts once started.</summary>
    [DataField]
    public TimeSpan Duration = TimeSpan.FromSeconds(2);

    [ViewVariables]
    public TimeSpan EndTime;
}
