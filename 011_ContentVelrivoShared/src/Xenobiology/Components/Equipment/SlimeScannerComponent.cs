using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Xenobiology.Components.Equipment;

[RegisterComponent, NetworkedComponent]
public sealed partial class SlimeScannerComponent : Component
{
}
