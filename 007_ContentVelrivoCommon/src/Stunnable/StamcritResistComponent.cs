using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Common.Stunnable;

/// <summary>
/// Raises the stamina damage it takes to put this entity in stamina crit.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class StamcritResistComponent : Component
{
    /// <summary>
    /// Multiplier of the stamina crit threshold.
    /// </summary>
    [DataField]
    public float Multiplier = 1.5f;
}
