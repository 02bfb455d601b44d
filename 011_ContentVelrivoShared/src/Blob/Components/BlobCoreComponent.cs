namespace Content.Velrivo.Shared.Blob.Components;

/// <summary>
/// The core of a blob; the blob lives while any core does.
/// </summary>
[RegisterComponent]
public sealed partial class BlobCoreComponent : Component;
