using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.StatusIcon.Components;

/// <summary>
/// Forces all status icons on this entity to be hidden, regardless of other systems.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ForceHideIconsComponent : Component;
