using Robust.Shared.GameStates;

namespace Content.Omu.Shared.MansusMob;

[RegisterComponent, NetworkedComponent]
public sealed partial class MansusMaddenedComponent : Component;
