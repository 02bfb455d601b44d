namespace Content.Velrivo.Shared.Blob.Components;

/// <summary>
/// A tile of a blob.
/// </summary>
[RegisterComponent]
public sealed partial class BlobTileComponent : Component
{
    [DataField]
    public EntityUid? Core;
}
