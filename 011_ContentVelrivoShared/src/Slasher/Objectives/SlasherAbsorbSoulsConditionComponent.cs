/*
 * Registered, networked entity component whose only state is the integer counter Absorbed.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.Slasher.Objectives;

[RegisterComponent]
[NetworkedComponent]
public sealed partial class SlasherAbsorbSoulsConditionComponent : Component
{
    /// <summary>
    /// Loaded as a data field and writable at runtime through view variables; nothing here limits
    /// its range.
    /// </summary>
    [DataField, ViewVariables(VVAccess.ReadWrite)]
    public int Absorbed;
}
