/*
 * Holds an entity's cloak state: a networked active flag and end time, plus a twenty-second
 * duration.
 */
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Wraith.Components.Mobs;

/// <summary>
/// Allows an entity to cloak.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class CloakComponent : Component
{
    [DataField, AutoNetworkedField]
    public bool IsActive;

    [DataField, AutoNetworkedField]
    public TimeSpan EndTime;

    /// <summary>
    /// Lacks AutoNetworkedField, so changes to it are not sent in component state.
    /// </summary>
    [DataField]
    public TimeSpan CloakDuration = TimeSpan.FromSeconds(20);
}
