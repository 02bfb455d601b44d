using Content.Velrivo.Shared.Paint;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using Color = Robust.Shared.Maths.Color;

namespace Content.Velrivo.Server.Paint;

/// <summary>
/// Turns an encoded image (PNG, JPEG, GIF, BMP, ...) into a paint image of the surface's size: stretched to it,
/// laid over the background and reduced to the paint palette.
/// </summary>
public static class PaintImageImporter
{
    /// <exception cref="ImageFormatException">The data is not an image ImageSharp knows.</exception>
    public static PaintImage Import(byte[] data, Vector2i size, Color background)
    {
        using var source = Image.Load<Rgba32>(data);
        source.Mutate(x => x.Resize(size.X, size.Y));

        var image = new PaintImage(size.X, size.Y, background);
        var back = image.Palette[0];
        for (var y = 0; y < size.Y; y++)
        {
            for (var x = 0; x < size.X; x++)
            {
                var pixel = source[x, y];
                var alpha = pixel.A / 255f;
                var color = new Color(
                    pixel.R / 255f * alpha + back.R * (1f - alpha),
                    pixel.G / 255f * alpha + back.G * (1f - alpha),
                    pixel.B / 255f * alpha + back.B * (1f - alpha),
                    MathF.Max(alpha, back.A));
                image.Pixels[y * size.X + x] = image.FindOrAddColor(PaintImage.Quantize(color), out _);
            }
        }

        return image;
    }
}
