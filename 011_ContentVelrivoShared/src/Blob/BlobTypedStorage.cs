namespace Content.Velrivo.Shared.Blob;

/// <summary>
/// One value for each kind of blob tile.
/// </summary>
public abstract partial class BlobTypedStorage<T>
{
    public abstract T Core { get; set; }
    public abstract T Invalid { get; set; }
    public abstract T Resource { get; set; }
    public abstract T Factory { get; set; }
    public abstract T Node { get; set; }
    public abstract T Reflective { get; set; }
    public abstract T Strong { get; set; }
    public abstract T Normal { get; set; }
}
