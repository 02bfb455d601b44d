using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.FloorCleaner;

/// <summary>
/// Allows an entity to clean tiles.
/// </summary>
[RegisterComponent]
[NetworkedComponent, AutoGenerateComponentState]
public sealed partial class FloorCleanerComponent : Component
{
    /// <summary>
    /// Duration of the cleaning action; networked so the client sees the same delay as the server.
    /// </summary>
    [DataField, AutoNetworkedField]
    public float CleanDelay = 4f;

    /// <summary>
    ///  Radial size for the cleaner
    /// </summary>
    [DataField, AutoNetworkedField]
    public int Radius = 1;
}
