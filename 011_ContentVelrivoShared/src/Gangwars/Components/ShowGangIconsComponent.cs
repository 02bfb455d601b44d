using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Gangwars.Components;

[RegisterComponent, NetworkedComponent]
public sealed partial class ShowGangIconsComponent : Component;
