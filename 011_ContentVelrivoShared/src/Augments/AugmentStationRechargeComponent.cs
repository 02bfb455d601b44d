using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Augments;

[RegisterComponent, NetworkedComponent]
public sealed partial class AugmentStationRechargeComponent : Component
{
}
