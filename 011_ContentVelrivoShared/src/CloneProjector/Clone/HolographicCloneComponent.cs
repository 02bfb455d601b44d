using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.CloneProjector.Clone;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class HolographicCloneComponent : Component
{
    /// <summary>
    /// Projector sustaining this hologram. Run-local only (never networked).
    /// </summary>
    [ViewVariables]
    public Entity<CloneProjectorComponent>? HostProjector;

    /// <summary>
    /// Entity hosting this hologram (networked).
    /// </summary>
    [ViewVariables, AutoNetworkedField]
    public EntityUid? HostEntity;
}
