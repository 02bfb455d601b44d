using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Nightmare.Components;

/// <summary>
/// Marks an entity as a 'Nightmare'.
/// This class contains only marker data and logic resides in a system.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class NightmareComponent : Component
{
}
