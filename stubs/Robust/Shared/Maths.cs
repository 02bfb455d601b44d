// Stand-in for the engine's maths types: Robust.Shared.Maths.
using System.Globalization;
using System.Numerics;

namespace Robust.Shared.Maths;

[Serializable]
public readonly record struct Vector2i(int X, int Y)
{
    public float Length => MathF.Sqrt(X * X + Y * Y);

    public static readonly Vector2i Zero = new(0, 0);
    public static Vector2i operator +(Vector2i a, Vector2i b) => new(a.X + b.X, a.Y + b.Y);
    public static Vector2i operator -(Vector2i a, Vector2i b) => new(a.X - b.X, a.Y - b.Y);
    public static Vector2i operator *(Vector2i a, int b) => new(a.X * b, a.Y * b);
    public static implicit operator Vector2(Vector2i v) => new(v.X, v.Y);
}

[Serializable]
public readonly record struct Color(float R, float G, float B, float A = 1f)
{
    public static readonly Color White = new(1f, 1f, 1f);
    public static readonly Color Black = new(0f, 0f, 0f);
    public static readonly Color Red = new(1f, 0f, 0f);
    public static readonly Color Green = new(0f, 1f, 0f);
    public static readonly Color Blue = new(0f, 0f, 1f);
    public static readonly Color Transparent = new(0f, 0f, 0f, 0f);

    /// <summary>Reads #RRGGBB or #RRGGBBAA (the # may be left out).</summary>
    public static Color FromHex(ReadOnlySpan<char> hex, Color? fallback = null)
    {
        var text = hex.TrimStart('#');
        if ((text.Length == 6 || text.Length == 8) && uint.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
        {
            if (text.Length == 6)
                value = (value << 8) | 0xFF;
            return new Color((value >> 24 & 0xFF) / 255f, (value >> 16 & 0xFF) / 255f, (value >> 8 & 0xFF) / 255f, (value & 0xFF) / 255f);
        }

        return fallback ?? throw new FormatException($"Invalid color {hex}");
    }
}

/// <summary>An angle in radians.</summary>
[Serializable]
public readonly record struct Angle(double Theta)
{
    public static readonly Angle Zero = new(0);

    /// <summary>The angle a fraction of the way from a to b, the short way round.</summary>
    public static Angle Lerp(in Angle a, in Angle b, float factor)
    {
        var diff = Math.IEEERemainder(b.Theta - a.Theta, Math.PI * 2);
        return new Angle(a.Theta + diff * factor);
    }

    public static Angle FromDegrees(double degrees) => new(degrees * Math.PI / 180.0);

    public double Degrees => Theta * 180.0 / Math.PI;

    public Vector2 RotateVec(Vector2 vec)
    {
        var (sin, cos) = Math.SinCos(Theta);
        return new Vector2((float) (cos * vec.X - sin * vec.Y), (float) (sin * vec.X + cos * vec.Y));
    }

    public Vector2 ToVec() => RotateVec(Vector2.UnitX);

    /// <summary>The way the angle faces in the world: angle zero faces down (-Y).</summary>
    public Vector2 ToWorldVec() => RotateVec(-Vector2.UnitY);

    /// <summary>The side the angle faces (<see cref="ToWorldVec"/>) nearest to.</summary>
    public Direction GetCardinalDir()
        => (Direction) (((int) Math.Round(Theta / (Math.PI / 2)) % 4 + 4) % 4);

    public static Angle operator +(Angle a, Angle b) => new(a.Theta + b.Theta);
    public static Angle operator -(Angle a, Angle b) => new(a.Theta - b.Theta);
    public static implicit operator Angle(double theta) => new(theta);
    public static implicit operator double(Angle angle) => angle.Theta;
}

/// <summary>The four sides, counter-clockwise from south as <see cref="Angle"/> turns from zero.</summary>
public enum Direction : byte
{
    South,
    East,
    North,
    West,
}

public static class DirectionExtensions
{
    public static Vector2i ToIntVec(this Direction dir) => dir switch
    {
        Direction.East => new Vector2i(1, 0),
        Direction.North => new Vector2i(0, 1),
        Direction.West => new Vector2i(-1, 0),
        _ => new Vector2i(0, -1),
    };

    public static Vector2 ToVec(this Direction dir) => dir.ToIntVec();
}

public static class VectorExtensions
{
    /// <summary>The world angle that faces along the vector (the inverse of <see cref="Angle.ToWorldVec"/>).</summary>
    public static Angle ToWorldAngle(this Vector2 vec) => new(Math.Atan2(vec.Y, vec.X) + Math.PI / 2);
}

public static class MathHelper
{
    public static double DegreesToRadians(double degrees) => degrees * Math.PI / 180.0;

    /// <summary>The value a fraction of the way from a to b.</summary>
    public static float Lerp(float a, float b, float blend) => a + (b - a) * blend;
}

/// <summary>An axis-aligned box.</summary>
[Serializable]
public readonly record struct Box2(Vector2 BottomLeft, Vector2 TopRight)
{
    public Vector2 Center => (BottomLeft + TopRight) / 2f;

    public static Box2 CenteredAround(Vector2 center, Vector2 size) => new(center - size / 2f, center + size / 2f);
}

public static class Vector2Helpers
{
    /// <summary>The vector scaled to length 1; the zero vector stays zero.</summary>
    public static Vector2 Normalized(this Vector2 vec) => vec == Vector2.Zero ? vec : Vector2.Normalize(vec);
}

/// <summary>A circle in world space.</summary>
public readonly record struct Circle(System.Numerics.Vector2 Position, float Radius);
