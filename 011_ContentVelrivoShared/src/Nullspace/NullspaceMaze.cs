using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Robust.Shared.Maths;

namespace Content.Velrivo.Shared.Nullspace;

/// <summary>
/// The endless maze. Pure function of (seed, chunk, variant) — no networking state.
/// Each chunk is 16x16 cells, carved by a backtracker into a spanning tree whose dead ends
/// are then partly braided, so corridors loop and passages cross at intersections.
/// </summary>
public sealed class NullspaceMaze
{
    /// <summary>
    /// Fixtures are hashed from this base seed and not from a chunk's variant seed, so their rolls
    /// stay the same across variant shifts.
    /// </summary>
    public readonly uint Seed;

    /// <summary>
    /// Generated chunks are cached lazily. An entry is dropped whenever its variant changes, so it
    /// is rebuilt from the new seed on next access.
    /// </summary>
    private readonly Dictionary<Vector2i, byte[]> _chunks = new();
    private readonly Dictionary<Vector2i, int> _variants = new();

    /// <summary>Variant version applied to the live grid, or -1 before the first apply.</summary>
    public int AppliedVariantVersion = -1;

    public NullspaceMaze(uint seed)
    {
        Seed = seed;
    }
    public static readonly Vector2i[] Directions =
    [
        new(1, 0), new(-1, 0), new(0, 1), new(0, -1),
    ];

    private const int Chunk = NullspaceParams.Chunk; // cells per chunk side
    /// <summary>
    /// Tree nodes sit on odd cells 1..15. Row 0 and column 0 stay wall apart from doorways, and
    /// cell 15 is a node that faces the next chunk's column 0.
    /// </summary>
    private const int Nodes = Chunk / 2;            // cells per chunk side in tree grid

    public static uint Hash(uint seed, int a, int b, int salt = 0)
    {
        // All arithmetic wraps, so the same (seed, a, b, salt) always gives the same value on
        // server and client. Different salts give unrelated streams for the same position.
        var n = seed ^ unchecked((uint)a * 0x27D4EB2D) ^ unchecked((uint)b * 0x165667B1) ^ unchecked((uint)salt * 0x9E3779B1);
        n = (n ^ (n >> 15)) * 0x85EBCA6Bu;
        n = (n ^ (n >> 13)) * 0xC2B2AE35u;
        return n ^ (n >> 16);
    }

    /// <summary>
    /// Rounds toward negative infinity. Plain integer division would put -1 in chunk 0; this puts
    /// it in chunk -1.
    /// </summary>
    public static int FloorDiv(int value, int size) => (int)Math.Floor(value / (double)size);

    public bool IsWall(int x, int y)
    {
        var cx = FloorDiv(x, Chunk);
        var cy = FloorDiv(y, Chunk);
        var chunk = GetChunk(cx, cy);
        // Local coordinates are always 0..15, even for negative cells. For example, x = -1 gives
        // cx = -1 and lx = -1 + 16 = 15.
        var lx = x - cx * Chunk;
        var ly = y - cy * Chunk;
        return chunk[ly * Chunk + lx] == 1;
    }

    public bool IsWall(Vector2i cell) => IsWall(cell.X, cell.Y);

    public byte[] GetChunk(int cx, int cy)
    {
        var key = new Vector2i(cx, cy);
        if (!_chunks.TryGetValue(key, out var chunk))
        {
            var variant = _variants.GetValueOrDefault(key);
            // Variant 0 keeps the base seed, so setting a chunk back to 0 rebuilds its original
            // layout.
            chunk = Generate(variant == 0 ? Seed : Hash(Seed, variant, 911, 17), cx, cy);
            _chunks[key] = chunk;
        }

        return chunk;
    }

    public int Variant(Vector2i chunk) => _variants.GetValueOrDefault(chunk);

    public void SetVariant(Vector2i chunk, int variant)
    {
        // Setting the same variant again returns early and keeps the cached chunk.
        if (_variants.GetValueOrDefault(chunk) == variant)
            return;

        _variants[chunk] = variant;
        _chunks.Remove(chunk);
    }

    /// <summary>
    /// Deterministic fixture listing. Only odd-odd open cells can host one. Server and
    /// client derive identical fixtures without any networking.
    /// </summary>
    public NullspaceFixtureKind? Fixture(int x, int y)
    {
        if ((x & 1) == 0 || (y & 1) == 0 || IsWall(x, y))
            return null;

        var h = Hash(Seed, x, y, 7);
        // About 20% of open node cells get a fixture.
        if (h % 100 >= 20)
            return null;

        // Uses bits from 8 upward, independent of the presence roll. The split is roughly 58% On,
        // 27% Flicker and 15% Dead.
        var roll = (h >>> 8) % 100;
        return roll < 58 ? NullspaceFixtureKind.On
            : roll < 85 ? NullspaceFixtureKind.Flicker
            : NullspaceFixtureKind.Dead;
    }

    /// <summary>
    /// As <see cref="Fixture(int,int)"/>, but as the light goes out not-yet-failed fixtures
    /// start to go — deterministically (hashed from position), so every client
    /// sees the same bulb die. Fixtures that were already dead stay dead.
    /// </summary>
    public NullspaceFixtureKind? Fixture(int x, int y, float darkness)
    {
        if (Fixture(x, y) is not { } kind)
            return null;

        if (darkness <= 0 || kind == NullspaceFixtureKind.Dead)
            return kind;

        // The per-fixture value is fixed and the threshold only grows with darkness, so a bulb
        // that dies never comes back at a higher darkness. At darkness 1 about 75% die.
        var h = (Hash(Seed, x, y, 13) % 1000) / 1000f;
        if (h < darkness * NullspaceParams.DarknessDeadLights)
            return NullspaceFixtureKind.Dead;

        if (kind == NullspaceFixtureKind.On && (Hash(Seed, x, y, 14) % 1000) / 1000f < darkness * NullspaceParams.DarknessFlickerLights)
            return NullspaceFixtureKind.Flicker;

        return kind;
    }

    /// <summary>Per-fixture phase so they don't all flicker in unison.</summary>
    public float FixturePhase(int x, int y) => (Hash(Seed, x, y, 9) % 1000) / 1000f;

    /// <summary>Orientation matches the wall the fixture sits in, so it hangs off that wall.</summary>
    public bool FixtureAlongX(int x, int y) => IsWall(x, y - 1) && IsWall(x, y + 1);

    /// <summary>Amanatides–Woo grid traversal. True if no wall lies between the two points.</summary>
    public bool LineClear(float ax, float ay, float bx, float by)
    {
        var x = (int)Math.Floor(ax);
        var y = (int)Math.Floor(ay);
        var endX = (int)Math.Floor(bx);
        var endY = (int)Math.Floor(by);

        var dx = bx - ax;
        var dy = by - ay;
        var stepX = dx > 0 ? 1 : -1;
        var stepY = dy > 0 ? 1 : -1;

        // With no movement on an axis, its crossing time stays infinite, so the walk never steps
        // along it.
        var tDeltaX = dx != 0 ? Math.Abs(1 / dx) : float.PositiveInfinity;
        var tDeltaY = dy != 0 ? Math.Abs(1 / dy) : float.PositiveInfinity;

        // Time in 0..1 along the segment until the first cell boundary is crossed on this axis.
        var tMaxX = dx != 0 ? (dx > 0 ? x + 1 - ax : ax - x) * tDeltaX : float.PositiveInfinity;
        var tMaxY = dy != 0 ? (dy > 0 ? y + 1 - ay : ay - y) * tDeltaY : float.PositiveInfinity;

        // The step count equals the Manhattan cell distance, so the walk ends exactly in the end
        // cell. The start cell is never tested.
        var steps = Math.Abs(endX - x) + Math.Abs(endY - y);
        for (var i = 0; i < steps; i++)
        {
            // On a tie, such as an exact corner crossing, Y steps first, so only one of the two
            // diagonal neighbours is checked.
            if (tMaxX < tMaxY)
            {
                tMaxX += tDeltaX;
                x += stepX;
            }
            else
            {
                tMaxY += tDeltaY;
                y += stepY;
            }

            if (IsWall(x, y))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Nearest walkable cell from a starting cell, for landing players safely after a
    /// variant shift has changed what is under them.
    /// </summary>
    public Vector2i? NearestOpen(int x, int y, int radius = 6)
    {
        if (!IsWall(x, y))
            return new Vector2i(x, y);

        for (var r = 1; r <= radius; r++)
        {
            for (var dy = -r; dy <= r; dy++)
            {
                for (var dx = -r; dx <= r; dx++)
                {
                    // Only cells on the ring at Chebyshev distance r are tested. Ties go to lower
                    // y, then lower x, and the result is null when nothing is open within radius.
                    if (Math.Max(Math.Abs(dx), Math.Abs(dy)) != r)
                        continue;

                    if (!IsWall(x + dx, y + dy))
                        return new Vector2i(x + dx, y + dy);
                }
            }
        }

        return null;
    }

    // ---- generation ----

    private static int At(int x, int y) => y * Chunk + x;

    /// <summary>
    /// 8x8 tree grid maps to cells at (2i+1, 2j+1). Spanning tree carved by a backtracker
    /// with an explicit stack — no recursion. Dead ends are then braided at a modest rate
    /// to create loops and intersections.
    /// </summary>
    private static byte[] Generate(uint seed, int cx, int cy)
    {
        var cells = new byte[Chunk * Chunk]; // 0 open, 1 wall
        Array.Fill(cells, (byte) 1);

        // Each stage uses its own generator with a distinct salt (1 to 5), so changing one stage
        // leaves the others' random sequences unchanged.
        var rng = new Mulberry(Hash(seed, cx, cy, 1));
        var visited = new bool[Nodes * Nodes];

        // Next() is below 1, so the index is always within 0..Nodes-1.
        var start = new Vector2i((int) (rng.Next() * Nodes), (int) (rng.Next() * Nodes));
        visited[start.Y * Nodes + start.X] = true;
        cells[At(start.X * 2 + 1, start.Y * 2 + 1)] = 0;

        var stack = new List<Vector2i> {start};

        var options = new List<Vector2i>(4);

        while (stack.Count > 0)
        {
            var cur = stack[^1];
            options.Clear();
            foreach (var dir in Directions)
            {
                var next = cur + dir;
                if (next.X < 0 || next.Y < 0 || next.X >= Nodes || next.Y >= Nodes)
                    continue;
                if (visited[next.Y * Nodes + next.X])
                    continue;
                options.Add(dir);
            }

            if (options.Count == 0)
            {
                // No unvisited neighbour means backtrack. The loop ends only after all 64 nodes
                // are visited, so every node is open and connected.
                stack.RemoveAt(stack.Count - 1);
                continue;
            }

            var dirChosen = options[(int) (rng.Next() * options.Count)];
            var neighbour = cur + dirChosen;

            // carve the wall between and the neighbour node
            cells[At(cur.X * 2 + 1 + dirChosen.X, cur.Y * 2 + 1 + dirChosen.Y)] = 0;
            cells[At(neighbour.X * 2 + 1, neighbour.Y * 2 + 1)] = 0;
            visited[neighbour.Y * Nodes + neighbour.X] = true;
            stack.Add(neighbour);
        }

        // Doorways at chunk edges so corridors connect across boundaries.
        for (var edge = 2; edge <= 3; edge++)
        {
            var horizontal = edge == 2; // x = 0 or y = 0

            var doorRng = new Mulberry(Hash(seed, cx, cy, edge));
            // Positions can repeat, so a border may end up with fewer distinct doorways than the
            // count.
            var doors = 2 + (int) (doorRng.Next() * 2); // 2-3 per border
            for (var i = 0; i < doors; i++)
            {
                // Doorways are always on odd positions, so they line up with the neighbouring
                // chunk's node cells at 15.
                var along = (int) (doorRng.Next() * Nodes) * 2 + 1;
                var idx = horizontal ? At(0, along) : At(along, 0);
                cells[idx] = 0;
            }
        }

        // Braid dead ends: a 40% chance per dead-end node to knock out one of its walls,
        // creating a loop.
        var braidRng = new Mulberry(Hash(seed, cx, cy, 4));
        // Doorways are already open at this point, so a node whose only opening is a doorway also
        // counts as a dead end.
        var walls = new List<int>(4);
        for (var dy = 0; dy < Nodes; dy++)
        {
            for (var dx = 0; dx < Nodes; dx++)
            {
                var x = dx * 2 + 1;
                var y = dy * 2 + 1;

                walls.Clear();
                var openCount = 0;
                foreach (var dir in Directions)
                {
                    var nx = x + dir.X;
                    var ny = y + dir.Y;
                    // Cell 16 lies outside the chunk, so the right and bottom sides are never
                    // knocked out here. Left and top border cells can be, which adds an extra
                    // doorway.
                    if (nx < 0 || ny < 0 || nx >= Chunk || ny >= Chunk)
                        continue;

                    if (cells[At(nx, ny)] == 0)
                        openCount++;
                    else
                        walls.Add(At(nx, ny));
                }

                if (openCount == 1 && walls.Count > 0 && braidRng.Next() < 0.4)
                    cells[walls[(int) (braidRng.Next() * walls.Count)]] = 0;
            }
        }

        // A local broken area: a node-aligned rectangle inside the chunk, either fully
        // opened or, as a warren, opened with its even-even cells left standing as pillars.
        var brokenAreaRng = new Mulberry(Hash(seed, cx, cy, 5));
        if (brokenAreaRng.Next() < 0.35)
        {
            var width = 2 + (int) (brokenAreaRng.Next() * 3);
            var height = 2 + (int) (brokenAreaRng.Next() * 3);
            // Floor(rng * (Nodes - width)) keeps the area off the last node column. For example,
            // width 4 gives ax 0..3, ending at most at node 6, which is cell 13.
            var ax = (int) (brokenAreaRng.Next() * (Nodes - width)); // node coords, area fits in the chunk
            var ay = (int) (brokenAreaRng.Next() * (Nodes - height));
            var warren = brokenAreaRng.Next() < 0.65;

            // The range runs from odd cell to odd cell inclusive, so the walls ringing the area
            // stay standing.
            for (var y = ay * 2 + 1; y <= (ay + height - 1) * 2 + 1; y++)
            {
                for (var x = ax * 2 + 1; x <= (ax + width - 1) * 2 + 1; x++)
                {
                    // a warren keeps the even-even cells as pillars
                    if (warren && x % 2 == 0 && y % 2 == 0)
                        continue;

                    cells[At(x, y)] = 0;
                }
            }
        }

        return cells;
    }

    /// <summary>Small deterministic generator returning doubles in [0, 1).</summary>
    private struct Mulberry
    {
        private uint _state;

        public Mulberry(uint seed)
        {
            _state = seed;
        }

        public double Next()
        {
            _state += 0x6D2B79F5u;
            var t = (_state ^ (_state >> 15)) * (1u | _state);
            t = (t + (t ^ (t >> 7)) * (61u | t)) ^ t;
            // Dividing by 2^32 maps the value to [0, 1).
            return (t ^ (t >> 14)) / 4294967296.0;
        }
    }
}
