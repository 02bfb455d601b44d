/*
 * Holds a configurable Min and Max pressure pair that is networked to clients through generated
 * component state.
 */
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Factory.Filters;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class PressureFilterComponent : Component
{
    [DataField, AutoNetworkedField]
    public float Min = 0f;

    [DataField, AutoNetworkedField]
    public float Max = 1013.25f;
}
