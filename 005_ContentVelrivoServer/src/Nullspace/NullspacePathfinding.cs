/*
 * Provides grid searches over a NullspaceMaze, using only IsWall and NullspaceMaze.Directions.
 * FindPath runs A* with a cost of one per step and a Manhattan heuristic, and stops after a set
 * number of expansions. CellsAtDistance runs a layered breadth-first walk.
 */
using Robust.Shared.Maths;
using Content.Velrivo.Shared.Nullspace;

namespace Content.Velrivo.Server.Nullspace;

public static class NullspacePathfinding
{
    public static List<Vector2i>? FindPath(NullspaceMaze maze, Vector2i start, Vector2i goal, int maxExpand)
    {
        // A start or goal that is a wall returns null right away.
        if (maze.IsWall(goal) || maze.IsWall(start))
            return null;

        var open = new PriorityQueue<Vector2i, int>();
        var cost = new Dictionary<Vector2i, int> { [start] = 0 };
        var parent = new Dictionary<Vector2i, Vector2i>();

        open.Enqueue(start, Heuristic(start, goal));

        var expanded = 0;
        // The goal is only recognised when it is dequeued. As a result start == goal returns
        // [start], unless maxExpand is 0, in which case the loop never runs and null is returned.
        // Null is also returned once expansions reach maxExpand or the queue empties.
        while (open.TryDequeue(out var current, out var priority) && expanded < maxExpand)
        {
            var currentCost = cost[current];
            // Priorities are never updated in place, so outdated entries stay in the queue. An
            // entry whose priority is above the best known cost plus the heuristic was superseded
            // by a cheaper route and is skipped.
            if (priority > currentCost + Heuristic(current, goal))
                continue;

            if (current == goal)
            {
                // Walks the parent links from the goal back to the start, which has no parent, and
                // then reverses the list. Both endpoints are included, so a three-step path holds
                // four cells.
                var path = new List<Vector2i> { current };
                while (parent.TryGetValue(current, out var previous))
                {
                    path.Add(previous);
                    current = previous;
                }
                path.Reverse();
                return path;
            }

            expanded++;
            foreach (var direction in NullspaceMaze.Directions)
            {
                var next = current + direction;
                if (maze.IsWall(next))
                    continue;

                var nextCost = currentCost + 1;
                if (cost.TryGetValue(next, out var known) && known <= nextCost)
                    continue;

                cost[next] = nextCost;
                parent[next] = current;
                open.Enqueue(next, nextCost + Heuristic(next, goal));
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the walkable cells whose shortest step distance from start lies between min and max
    /// inclusive, in the order they were discovered. The start cell is never returned, even when
    /// min is 0, because depth begins at 1. With min 2 and max 3, only cells two or three steps
    /// away are returned.
    /// </summary>
    public static List<Vector2i> CellsAtDistance(NullspaceMaze maze, Vector2i start, int min, int max)
    {
        var seen = new HashSet<Vector2i> { start };
        var frontier = new List<Vector2i> { start };
        var found = new List<Vector2i>();
        var current = new List<Vector2i>();
        // After each layer, frontier and current swap places. The new layer then drives the next
        // depth, and the old list is cleared and reused. The loop ends early if a layer finds no
        // new cells.
        for (var depth = 1; depth <= max && frontier.Count != 0; depth++, (frontier, current) = (current, frontier))
        {
            current.Clear();
            foreach (var cell in frontier)
            {
                foreach (var direction in NullspaceMaze.Directions)
                {
                    var next = cell + direction;
                    if (maze.IsWall(next) || !seen.Add(next))
                        continue;

                    current.Add(next);
                    if (depth >= min)
                        found.Add(next);
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Manhattan distance, so (0,0) to (3,-2) gives 3 + 2 = 5.
    /// </summary>
    private static int Heuristic(Vector2i a, Vector2i b)
    {
        return Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y);
    }
}
