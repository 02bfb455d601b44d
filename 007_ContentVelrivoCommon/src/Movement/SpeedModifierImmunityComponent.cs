using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Common.Movement
{
    [RegisterComponent, NetworkedComponent]
    public sealed partial class SpeedModifierImmunityComponent : Component
    {
    }
}
