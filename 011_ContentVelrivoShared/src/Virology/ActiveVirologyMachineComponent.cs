namespace Content.Velrivo.Shared.Virology;

/// <summary>
/// Placed on a virology machine entity while it is actively working.
/// Stores the game-time at which the active phase should complete.
/// </summary>
[RegisterComponent]
public sealed partial class ActiveVirologyMachineComponent : Component
{
    /// <summary>
    /// The earliest game-time at which the current machine phase is considered complete.
    /// </summary>
    [ViewVariables]
    public TimeSpan EndTime;
}
