using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.SlaughterDemon.Other;

[RegisterComponent]
[NetworkedComponent]
public sealed partial class DemonsBloodComponent : Component
{
}
