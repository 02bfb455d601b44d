using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Shadowling.Components;

[RegisterComponent, NetworkedComponent]
public sealed partial class LesserShadowlingComponent : Component;
