/*
 * Holds a point value read from prototype data and a flag marking whether the entity was scanned.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom.Prototype;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Common.NTR.Scan;

[RegisterComponent]
public sealed partial class ScannableForPointsComponent : Component
{
    /// <summary>
    /// Not a data field, so it isn't loaded from prototypes and starts false.
    /// </summary>
    [ViewVariables(VVAccess.ReadWrite)]
    public bool AlreadyScanned = false;

    /// <summary>
    /// Defaults to 5 when the prototype omits it.
    /// </summary>
    [DataField]
    public int Points = 5;
}
