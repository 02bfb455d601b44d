using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.MisandryBox;

/// <summary>
/// Personal preference. Personal only to a specific entity
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class RunWalkSwapComponent : Component;
