/*
 * Holds one entity prototype id per blob tile kind, each limited to prototypes carrying
 * BlobTileComponent, and fills the storage's overridable slots from serialized data.
 */
using Content.Velrivo.Shared.Blob.Components;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Blob;

[DataDefinition]
public sealed partial class BlobTileProto : BlobTypedStorage<EntProtoId<BlobTileComponent>>
{
    /// <summary>
    /// Every slot pairs an override of the base member with DataField, so the serializer writes the
    /// value through this setter.
    /// </summary>
    [DataField]
    public override EntProtoId<BlobTileComponent> Core { get; set; }

    [DataField]
    public override EntProtoId<BlobTileComponent> Invalid { get; set; }

    [DataField]
    public override EntProtoId<BlobTileComponent> Resource { get; set; }

    [DataField]
    public override EntProtoId<BlobTileComponent> Factory { get; set; }

    [DataField]
    public override EntProtoId<BlobTileComponent> Node { get; set; }

    [DataField]
    public override EntProtoId<BlobTileComponent> Reflective  { get; set; }

    [DataField]
    public override EntProtoId<BlobTileComponent> Strong { get; set; }

    /// <summary>
    /// The expanded get/set form behaves like the other auto-properties.
    /// </summary>
    [DataField]
    public override EntProtoId<BlobTileComponent> Normal
    {
        get;
        set;
    }
}
