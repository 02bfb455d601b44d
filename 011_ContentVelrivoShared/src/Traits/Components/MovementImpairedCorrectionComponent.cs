/*
 * Component storing a fixed-point speed correction value on an entity, configurable through
 * serialized data.
 */
using Content.Velrivo.Maths.FixedPoint;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.Traits.Components;

[RegisterComponent]
public sealed partial class MovementImpairedCorrectionComponent : Component
{
    /// <summary>
    /// Marking this a data field lets entity prototypes set the value.
    /// </summary>
    [DataField]
    public FixedPoint2 SpeedCorrection;
}
