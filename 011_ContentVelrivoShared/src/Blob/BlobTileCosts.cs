/*
 * Holds one FixedPoint2 value for each blob tile kind by overriding the BlobTypedStorage
 * properties with serializable ones, so data definitions can set every kind separately.
 */
using Content.Velrivo.Maths.FixedPoint;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Blob;

[DataDefinition]
public sealed partial class BlobTileCosts :
    BlobTypedStorage<FixedPoint2>
{
    /// <summary>
    /// Each override carries its own DataField attribute, so serialization reads this value by the
    /// property's name.
    /// </summary>
    [DataField]
    public override FixedPoint2 Core { get; set; }

    [DataField]
    public override FixedPoint2 Invalid { get; set; }

    [DataField]
    public override FixedPoint2 Resource { get; set; }

    [DataField]
    public override FixedPoint2 Factory { get; set; }

    [DataField]
    public override FixedPoint2 Node { get; set; }

    [DataField]
    public override FixedPoint2 Reflective { get; set; }

    [DataField]
    public override FixedPoint2 Strong { get; set; }

    [DataField]
    public override FixedPoint2 Normal { get; set; }
}
