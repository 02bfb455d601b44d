/*
 * Defines the networked state of a paint surface: a full state holding size, palette, a byte pixel
 * buffer and metadata, and a delta state holding changed chunks keyed by index plus an optional
 * palette. A delta is applied by overwriting the metadata, replacing the palette only when one was
 * sent, and passing each chunk with the pixel buffer and size to PaintChunks.Write.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Maths;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Paint;

[Serializable, NetSerializable]
public sealed class PaintSurfaceComponentState(
    Vector2i size,
    Color[] palette,
    byte[] pixels,
    bool finished,
    string? title,
    string? artist) : ComponentState
{
    public Vector2i Size = size;
    public Color[] Palette = palette;
    public byte[] Pixels = pixels;
    public bool Finished = finished;
    public string? Title = title;
    public string? Artist = artist;
}

[Serializable, NetSerializable]
public sealed class PaintSurfaceComponentDeltaState(
    Color[]? palette,
    Dictionary<int, byte[]> chunks,
    bool finished,
    string? title,
    string? artist) : ComponentState, IComponentDeltaState<PaintSurfaceComponentState>
{
    public readonly Color[]? Palette = palette;
    public readonly Dictionary<int, byte[]> Chunks = chunks;
    public readonly bool Finished = finished;
    public readonly string? Title = title;
    public readonly string? Artist = artist;

    /// <summary>
    /// Mutates the given state in place, including its Pixels array.
    /// </summary>
    public void ApplyToFullState(PaintSurfaceComponentState state)
    {
        state.Finished = Finished;
        state.Title = Title;
        state.Artist = Artist;
        // A null palette leaves the existing palette in place.
        if (Palette is not null)
            state.Palette = Palette;
        foreach (var (index, data) in Chunks)
        {
            PaintChunks.Write(state.Pixels, state.Size, index, data);
        }
    }

    public PaintSurfaceComponentState CreateNewFullState(PaintSurfaceComponentState state)
    {
        // Pixels is cloned so applying chunks leaves the source state's buffer untouched, while
        // the palette array reference is shared until a delta replaces it.
        var newState = new PaintSurfaceComponentState(state.Size, state.Palette, (byte[])state.Pixels.Clone(), state.Finished, state.Title, state.Artist);
        ApplyToFullState(newState);
        return newState;
    }
}
