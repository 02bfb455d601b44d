using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.Mindcontrol;

/// <summary>
/// Adding this component to an entity will allow it to be controlled by mind control
/// </summary>
[AutoGenerateComponentState]
[RegisterComponent, NetworkedComponent]
public sealed partial class MindControllableComponent : Component
{
    /// <summary>
    /// Is it already controlled by someone cuh
    /// </summary>
    [ViewVariables, AutoNetworkedField]
    public bool ControlledBySomeone;
}
