/*
 * Turns a brush stroke into the set of canvas cells it paints. The stroke is a list of integer
 * points plus a shape, size and style, and each painted cell is stored as a flat index in a set
 * the caller supplies. Rectangles and ellipses are first expanded from their two drag endpoints
 * into closed point paths. Every path then takes the same polyline walk, which steps cell by cell
 * along each segment and stamps a brush footprint at each cell. Off-canvas cells are dropped as
 * they are added, and spray is a deterministic hash of position and seed. IsValidStroke is a
 * separate check and Rasterize does not call it.
 */
using System.Collections.Generic;
using System;
using Robust.Shared.Maths;

namespace Content.Velrivo.Shared.Paint;

public static class PaintBrush
{
    public const int MaxStrokePoints = 64;
    public const int MaxStrokeLength = 512;
    public const int PointMargin = 16;
    public const int SprayDensity = 30; // percent

    public static void Rasterize(ReadOnlySpan<Vector2i> points, PaintShape shape, int size, PaintBrushStyle style, int seed, Vector2i bounds, HashSet<int> output)
    {
        if (points.Length == 0 || size <= 0)
            return;

        switch (shape)
        {
            case PaintShape.Freehand:
            case PaintShape.Line:
                Polyline(points, size, style, seed, bounds, output);
                break;
            // Rectangle and ellipse read only the first two points; with fewer than two, like any
            // unlisted shape, nothing is painted.
            case PaintShape.Rectangle when points.Length >= 2:
                Polyline(RectanglePath(points[0], points[1]), size, style, seed, bounds, output);
                break;
            case PaintShape.Ellipse when points.Length >= 2:
                Polyline(EllipsePath(points[0], points[1]), size, style, seed, bounds, output);
                break;
        }
    }

    /// <summary>
    /// Rejects stroke envelopes that are off-canvas beyond a small expansion margin
    /// (size is not known at validation time) or longer than any legitimate brush path.
    /// </summary>
    public static bool IsValidStroke(ReadOnlySpan<Vector2i> points, PaintShape shape, Vector2i bounds)
    {
        if (points.Length == 0 || points.Length > MaxStrokePoints)
            return false;

        // Line is also held to exactly two points here, even though Rasterize would walk every
        // point it is given.
        if (shape != PaintShape.Freehand && points.Length != 2)
            return false;

        var length = 0;
        for (var i = 0; i < points.Length; i++)
        {
            var point = points[i];
            if (point.X < -PointMargin || point.Y < -PointMargin || point.X >= bounds.X + PointMargin || point.Y >= bounds.Y + PointMargin)
                return false;

            if (i != 0)
            {
                var prev = points[i - 1];
                // Chebyshev distance equals the number of steps Line takes per segment, e.g. (0,0)
                // to (5,3) adds 5.
                length += Math.Max(Math.Abs(point.X - prev.X), Math.Abs(point.Y - prev.Y));
            }
        }

        // Only freehand is length-capped; two-point shapes are already bounded by the margin
        // check.
        return shape != PaintShape.Freehand || length <= MaxStrokeLength;
    }

    private static Vector2i[] RectanglePath(Vector2i a, Vector2i b)
    {
        // Ends back at a so the outline closes, and every segment is axis aligned.
        return new[] { a, new Vector2i(b.X, a.Y), b, new Vector2i(a.X, b.Y), a };
    }

    /// <summary>
    /// Outline ellipse spanning both drag endpoints.
    /// </summary>
    private static Vector2i[] EllipsePath(Vector2i a, Vector2i b)
    {
        var cx = (a.X + b.X) / 2f;
        var cy = (a.Y + b.Y) / 2f;
        var rx = Math.Abs(b.X - a.X) / 2f;
        var ry = Math.Abs(b.Y - a.Y) / 2f;
        // About the larger radius's circumference over two, at least 8: rx 10 gives ceil(31.4) =
        // 32 segments and 33 points, the last at t = Tau closing the loop.
        var segments = Math.Max(8, (int) MathF.Ceiling(MathF.Tau * MathF.Max(rx, ry) / 2));
        var path = new Vector2i[segments + 1];
        for (var i = 0; i <= segments; i++)
        {
            var t = MathF.Tau * i / segments;
            path[i] = new Vector2i(
                (int) MathF.Round(cx + MathF.Cos(t) * rx),
                (int) MathF.Round(cy + MathF.Sin(t) * ry));
        }

        return path;
    }

    private static void Polyline(ReadOnlySpan<Vector2i> points, int size, PaintBrushStyle style, int seed, Vector2i bounds, HashSet<int> output)
    {
        // Needed for a one-point path, which has no segments; repeat stamps at shared endpoints
        // are absorbed by the set.
        Stamp(points[0], size, style, seed, bounds, output);
        for (var i = 1; i < points.Length; i++)
        {
            Line(points[i - 1], points[i], size, style, seed, bounds, output);
        }
    }

    /// <summary>
    /// Integer Bresenham segment; every cell the stroke crosses is stamped.
    /// </summary>
    private static void Line(Vector2i from, Vector2i to, int size, PaintBrushStyle style, int seed, Vector2i bounds, HashSet<int> output)
    {
        var dx = Math.Abs(to.X - from.X);
        var dy = -Math.Abs(to.Y - from.Y);
        var sx = from.X < to.X ? 1 : -1;
        var sy = from.Y < to.Y ? 1 : -1;
        var err = dx + dy;
        var x = from.X;
        var y = from.Y;

        while (true)
        {
            Stamp(new Vector2i(x, y), size, style, seed, bounds, output);
            if (x == to.X && y == to.Y)
                break;

            // Both branches can fire in one pass, giving a diagonal step; each step moves toward
            // the target, so the loop ends exactly there.
            var e2 = 2 * err;
            if (e2 >= dy)
            {
                err += dy;
                x += sx;
            }

            if (e2 <= dx)
            {
                err += dx;
                y += sy;
            }
        }
    }

    private static void Stamp(Vector2i center, int size, PaintBrushStyle style, int seed, Vector2i bounds, HashSet<int> output)
    {
        if (style == PaintBrushStyle.Calligraphy)
        {
            StampCalligraphy(center, size, bounds, output);
            return;
        }

        // Integer division truncates toward zero, so size 4 gives min -1 and covers offsets -1..2,
        // putting the extra cell on the positive side.
        var min = -(size - 1) / 2;
        var mid = (size - 1) / 2f;
        var radius = size / 2f - 0.25f; // avoids including a cell whose center sits exactly on the radius
        var radiusSq = radius * radius;

        for (var dy = 0; dy < size; dy++)
        {
            for (var dx = 0; dx < size; dx++)
            {
                if (style != PaintBrushStyle.Square)
                {
                    // Size 3 has mid 1 and radiusSq 1.5625, so corners at distance squared 2 are
                    // skipped, leaving a plus shape.
                    var px = dx - mid;
                    var py = dy - mid;
                    if (px * px + py * py > radiusSq)
                        continue;
                }

                var x = center.X + min + dx;
                var y = center.Y + min + dy;
                // Sizes 1 and 2 are never thinned, so small spray brushes paint solid.
                if (style == PaintBrushStyle.Spray && size > 2 && !SprayHit(x, y, seed))
                    continue;

                Add(x, y, bounds, output);
            }
        }
    }

    /// <summary>
    /// Diagonal streak, one cell thick on the outer diagonal (two with size 2+) so pure calligraphy strokes stay contiguous.
    /// </summary>
    private static void StampCalligraphy(Vector2i center, int size, Vector2i bounds, HashSet<int> output)
    {
        var min = -(size - 1) / 2;
        for (var i = 0; i < size; i++)
        {
            var x = center.X + min + i;
            // x rises while y falls; size 3 paints (c-1,c+1), (c,c), (c+1,c-1), each doubled one
            // cell to the right.
            var y = center.Y - min - i;
            Add(x, y, bounds, output);
            if (size > 1)
                Add(x + 1, y, bounds, output);
        }
    }

    private static bool SprayHit(int x, int y, int seed)
    {
        unchecked
        {
            // unchecked lets the multiplications wrap instead of throwing.
            var hash = x * 73856093 ^ y * 19349663 ^ seed * 83492791;
            hash = (hash ^ (hash >>> 13)) * 0x5bd1e995;
            hash = hash ^ (hash >>> 15);
            // The uint cast keeps the remainder in 0..99, so values below SprayDensity keep the
            // cell.
            return (uint) hash % 100 < SprayDensity;
        }
    }

    private static void Add(int x, int y, Vector2i bounds, HashSet<int> output)
    {
        if (x < 0 || y < 0 || x >= bounds.X || y >= bounds.Y)
            return;

        // Row-major index; reading it back needs the same bounds.X width.
        output.Add(y * bounds.X + x);
    }
}
