using Content.Velrivo.Maths.FixedPoint;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Wraith.SaltLines;

/// <summary>
/// If the user has this component and they walk
/// over salted tiles, they'll lose the specified amount
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ConsumeOnSaltLineComponent : Component
{
    /// <summary>
    /// Amount lost on walking over salted tiles; defaults to 1 unless the prototype data sets it.
    /// </summary>
    [DataField]
    public FixedPoint2 Amount = 1;
}
