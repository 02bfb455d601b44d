using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.SmartLinkImplant;

[RegisterComponent, NetworkedComponent]
public sealed partial class SmartLinkArmComponent : Component
{
}
