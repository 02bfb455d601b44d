/*
 * Registered marker component carrying two data-field settings.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Spawn.Components;

[RegisterComponent]
public sealed partial class UniqueEntityMarkerComponent : Component
{
    /// <summary>
    /// Defaults to true when the data leaves it out.
    /// </summary>
    [DataField]
    public bool StationOnly = true;

    /// <summary>
    /// Stays null if no name is given.
    /// </summary>
    [DataField]
    public string? MarkerName;
}
