using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Changeling.Components;

/// <summary>
/// This is used for absorbing living organisims.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class AbsorbableComponent : Component
{
}
