using Robust.Shared.GameStates;
using Robust.Shared.GameObjects;
using Robust.Shared.Analyzers;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Common.Religion;

/// <summary>
/// used for tracking humans for chaplain purposes.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]

public sealed partial class BibleUserComponent : Component
{
    /// <summary>
    /// The NullRod entity we currently have summoned.
    /// </summary>
    [ViewVariables, AutoNetworkedField]
    public EntityUid? NullRod;
}
