using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Nullspace;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class NullspaceClownComponent : Component
{
    /// <summary>
    /// Networked, so clients see the same state.
    /// </summary>
    [DataField, AutoNetworkedField]
    public NullspaceClownState State;

    /// <summary>
    /// Null when there is no target.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? Target;
}
