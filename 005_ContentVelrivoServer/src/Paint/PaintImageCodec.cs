using System.IO;
using System.IO.Compression;
using Content.Velrivo.Shared.Paint;

namespace Content.Velrivo.Server.Paint;

/// <summary>
/// A paint image as text for the admin log: width, height, the palette as RGBA floats and the pixel indices,
/// deflated and written in base64.
/// </summary>
public static class PaintImageCodec
{
    public static string Encode(PaintImage image)
    {
        using var memory = new MemoryStream();
        using (var deflate = new DeflateStream(memory, CompressionLevel.Optimal, true))
        using (var writer = new BinaryWriter(deflate))
        {
            writer.Write(image.Width);
            writer.Write(image.Height);
            writer.Write(image.Palette.Count);
            foreach (var color in image.Palette)
            {
                writer.Write(color.R);
                writer.Write(color.G);
                writer.Write(color.B);
                writer.Write(color.A);
            }

            writer.Write(image.Pixels);
        }

        return Convert.ToBase64String(memory.ToArray());
    }

    /// <exception cref="FormatException">The text is not base64.</exception>
    /// <exception cref="InvalidDataException">The data is not an encoded image.</exception>
    public static PaintImage Decode(string encoded)
    {
        using var deflate = new DeflateStream(new MemoryStream(Convert.FromBase64String(encoded)), CompressionMode.Decompress);
        using var reader = new BinaryReader(deflate);
        var width = reader.ReadInt32();
        var height = reader.ReadInt32();
        var count = reader.ReadInt32();
        if (width <= 0 || height <= 0 || count is <= 0 or > PaintImage.MaxPalette)
            throw new InvalidDataException("Not an encoded paint image.");

        var palette = new List<Color>(count);
        for (var i = 0; i < count; i++)
            palette.Add(new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()));

        var pixels = reader.ReadBytes(width * height);
        if (pixels.Length != width * height)
            throw new InvalidDataException("The encoded paint image is cut short.");

        return new PaintImage(width, height, palette, pixels);
    }
}
