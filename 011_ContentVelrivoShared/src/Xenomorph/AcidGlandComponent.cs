using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Xenomorph;

[RegisterComponent, NetworkedComponent]
public sealed partial class AcidGlandComponent : Component;
