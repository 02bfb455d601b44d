/*
 * Component pairing a string loaded from entity data with an optional entity reference.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.Dash;
[RegisterComponent]
public sealed partial class DashActionComponent : Component
{
    [DataField]
    public string ActionProto;

    /// <summary>
    /// Not a DataField, so prototypes never set it; it stays null until code assigns it.
    /// </summary>
    [ViewVariables] public EntityUid? ActionUid;
}
