/*
 * Stores networked Size and Min integers; the Access attribute limits member access to
 * AutomationFilterSystem.
 */
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Factory.Filters;

[RegisterComponent, NetworkedComponent, Access(typeof(AutomationFilterSystem)), AutoGenerateComponentState]
public sealed partial class StackFilterComponent : Component
{
    /// <summary>
    /// Defaults to 0, below the default Min of 1.
    /// </summary>
    [DataField, AutoNetworkedField]
    public int Size = 0;

    [DataField, AutoNetworkedField]
    public int Min = 1;
}
