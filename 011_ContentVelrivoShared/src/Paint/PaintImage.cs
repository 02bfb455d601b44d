using Robust.Shared.Maths;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Paint;

/// <summary>
/// A palette-indexed image: each pixel is a byte index into <see cref="Palette"/>, row by row.
/// </summary>
[Serializable, NetSerializable]
public sealed class PaintImage
{
    public const int MaxPalette = 256;

    public Vector2i Size { get; }
    public int Width => Size.X;
    public int Height => Size.Y;
    public List<Color> Palette { get; }
    public byte[] Pixels { get; }

    /// <summary>A blank image: every pixel is palette entry 0, the background.</summary>
    public PaintImage(int width, int height, Color background)
        : this(width, height, new List<Color> { Quantize(background) }, new byte[width * height])
    {
    }

    public PaintImage(int width, int height, List<Color> palette, byte[] pixels)
    {
        Size = new Vector2i(width, height);
        Palette = palette;
        Pixels = pixels;
    }

    /// <summary>A copy with its own palette and pixels.</summary>
    public PaintImage Clone() => new(Width, Height, new List<Color>(Palette), (byte[]) Pixels.Clone());

    /// <summary>
    /// The palette index of the colour, added when missing; a full palette gives the nearest entry.
    /// </summary>
    public byte FindOrAddColor(Color color, out bool added)
    {
        added = false;
        var index = Palette.IndexOf(color);
        if (index >= 0)
            return (byte) index;

        if (Palette.Count < MaxPalette)
        {
            Palette.Add(color);
            added = true;
            return (byte) (Palette.Count - 1);
        }

        static float Distance(Color a, Color b) =>
            (a.R - b.R) * (a.R - b.R) + (a.G - b.G) * (a.G - b.G) + (a.B - b.B) * (a.B - b.B) + (a.A - b.A) * (a.A - b.A);

        var best = 0;
        for (var i = 1; i < Palette.Count; i++)
        {
            if (Distance(Palette[i], color) < Distance(Palette[best], color))
                best = i;
        }

        return (byte) best;
    }

    /// <summary>Rounds each channel to 32 levels, so near colours share a palette entry.</summary>
    public static Color Quantize(Color color)
    {
        static float Level(float c) => MathF.Round(Math.Clamp(c, 0f, 1f) * 31f) / 31f;
        return new Color(Level(color.R), Level(color.G), Level(color.B), Level(color.A));
    }
}

/// <summary>
/// The pixel array cut into square chunks, row by row, so changes can be sent a chunk at a time.
/// </summary>
public static class PaintChunks
{
    public const int ChunkSize = 16;

    private static int Across(Vector2i size) => (size.X + ChunkSize - 1) / ChunkSize;

    public static int Count(Vector2i size) => Across(size) * ((size.Y + ChunkSize - 1) / ChunkSize);

    public static int ChunkOf(Vector2i size, int pixel) =>
        pixel / size.X / ChunkSize * Across(size) + pixel % size.X / ChunkSize;

    /// <summary>The pixels of the chunk, row by row, clipped at the image's edges.</summary>
    public static byte[] Read(byte[] pixels, Vector2i size, int chunk)
    {
        var (x0, y0, w, h) = Bounds(size, chunk);
        var data = new byte[w * h];
        for (var y = 0; y < h; y++)
            Array.Copy(pixels, (y0 + y) * size.X + x0, data, y * w, w);
        return data;
    }

    public static void Write(byte[] pixels, Vector2i size, int chunk, byte[] data)
    {
        var (x0, y0, w, h) = Bounds(size, chunk);
        for (var y = 0; y < h && (y + 1) * w <= data.Length; y++)
            Array.Copy(data, y * w, pixels, (y0 + y) * size.X + x0, w);
    }

    private static (int X, int Y, int W, int H) Bounds(Vector2i size, int chunk)
    {
        var x = chunk % Across(size) * ChunkSize;
        var y = chunk / Across(size) * ChunkSize;
        return (x, y, Math.Min(ChunkSize, size.X - x), Math.Min(ChunkSize, size.Y - y));
    }
}

[Serializable, NetSerializable]
public enum PaintUiKey : byte
{
    Key,
}

/// <summary>Where a tool's colour comes from.</summary>
[Serializable, NetSerializable]
public enum PaintColorMode : byte
{
    Fixed,
    Picker,
    Crayon,
    Solution,
}

[Serializable, NetSerializable]
public enum PaintShape : byte
{
    Freehand,
    Line,
    Rectangle,
    Ellipse,
}

[Serializable, NetSerializable]
public enum PaintBrushStyle : byte
{
    Round,
    Square,
    Spray,
    Calligraphy,
}
