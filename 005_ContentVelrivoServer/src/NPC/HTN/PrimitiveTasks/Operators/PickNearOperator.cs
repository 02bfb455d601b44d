/*
 * Picks an open tile near an origin during NPC planning and returns its coordinates as a planning
 * effect. Plan reads the origin from the blackboard and maps it to a tile on its grid. It then
 * either scans outward ring by ring for the closest open tile or samples random tiles within
 * Radius. Initialize must run before Plan, because it sets the system fields that Plan and its
 * helpers use.
 */
using Content.Server.NPC;
using Content.Server.NPC.HTN.PrimitiveTasks;
using Content.Shared.Maps;
using Content.Shared.Physics;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Random;
using Robust.Shared.Serialization.Manager.Attributes;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Content.Velrivo.Server.NPC.HTN.PrimitiveTasks.Operators;

public sealed partial class PickNearOperator : HTNOperator
{
    [Dependency] private readonly IEntityManager _entManager = default!;
    [Dependency] private readonly IRobustRandom _random = default!;

    private SharedMapSystem _map = default!;
    private SharedTransformSystem _transform = default!;
    private TurfSystem _turf = default!;

    [DataField(required: true)]
    public string TargetKey = string.Empty;

    [DataField]
    public int Radius = 4;

    [DataField]
    public string? OriginEntityKey;

    [DataField]
    public string? OriginCoordinatesKey;

    /// <summary>
    /// Names a blackboard flag. When the flag is true, Plan searches for the nearest tile instead
    /// of a random one, and the effects set the flag back to false.
    /// </summary>
    [DataField]
    public string? ExactKey;

    [DataField]
    public CollisionGroup BlockedBy = CollisionGroup.Impassable;

    /// <summary>
    /// Caps the number of random samples. If every sample is closed, Random returns null and Plan
    /// fails, even when open tiles exist.
    /// </summary>
    [DataField]
    public int Attempts = 16;

    public override void Initialize(IEntitySystemManager sysManager)
    {
        base.Initialize(sysManager);

        _map = sysManager.GetEntitySystem<SharedMapSystem>();
        _transform = sysManager.GetEntitySystem<SharedTransformSystem>();
        _turf = sysManager.GetEntitySystem<TurfSystem>();
    }

    public override async Task<(bool Valid, Dictionary<string, object>? Effects)> Plan(NPCBlackboard blackboard,
        CancellationToken cancelToken)
    {
        if (!TryGetOrigin(blackboard, out var originCoords) ||
            _transform.GetGrid(originCoords) is not { } gridUid ||
            !_entManager.TryGetComponent(gridUid, out MapGridComponent? grid))
        {
            return (false, null);
        }

        var origin = _map.TileIndicesFor(gridUid, grid, originCoords);
        // GetValueOrDefault treats a missing flag as false, which selects the random pick.
        var tile = ExactKey != null && blackboard.GetValueOrDefault<bool>(ExactKey, _entManager)
            ? Nearest(gridUid, grid, origin)
            : Random(gridUid, grid, origin);

        if (tile == null)
            return (false, null);

        var effects = new Dictionary<string, object> {
            { TargetKey, _map.GridTileToLocal(gridUid, grid, tile.Value) },
        };

        if (ExactKey != null)
            effects[ExactKey] = false;

        return (true, effects);
    }

    private Vector2i? Random(EntityUid gridUid, MapGridComponent grid, Vector2i center)
    {
        for (var i = 0; i < Attempts; i++)
        {
            // The upper bound of Next is exclusive, so Radius + 1 gives offsets from -Radius to
            // Radius. With Radius 4, that is a 9 by 9 square around the center, including the
            // center itself.
            var tile = center + new Vector2i(_random.Next(-Radius, Radius + 1), _random.Next(-Radius, Radius + 1));
            if (Open(gridUid, grid, tile))
                return tile;
        }

        return null;
    }

    private Vector2i? Nearest(EntityUid gridUid, MapGridComponent grid, Vector2i center)
    {
        for (var ring = 0; ring <= Radius; ring++)
        {
            for (var y = -ring; y <= ring; y++)
            {
                for (var x = -ring; x <= ring; x++)
                {
                    // This skips inner cells, so each pass tests only the square ring at that
                    // Chebyshev distance. Ring 0 is the center alone, and ring 1 is its eight
                    // neighbours. Within a ring, the scan checks lower y first and then lower x.
                    if (Math.Max(Math.Abs(x), Math.Abs(y)) != ring)
                        continue;

                    var tile = center + new Vector2i(x, y);
                    if (Open(gridUid, grid, tile))
                        return tile;
                }
            }
        }

        return null;
    }

    private bool Open(EntityUid gridUid, MapGridComponent grid, Vector2i tile)
    {
        // A tile with no ref or an empty tile counts as closed, so positions off the grid are
        // never chosen.
        return _map.TryGetTileRef(gridUid, grid, tile, out var tileRef) &&
               !tileRef.Tile.IsEmpty &&
               !_turf.IsTileBlocked(gridUid, tile, BlockedBy, grid);
    }

    private bool TryGetOrigin(NPCBlackboard blackboard, out EntityCoordinates origin)
    {
        origin = default;

        // The entity origin takes priority. Stored coordinates are used only if the entity they
        // are relative to still exists.
        if (OriginEntityKey != null &&
            blackboard.TryGetValue(OriginEntityKey, out EntityUid uid, _entManager) &&
            _entManager.TryGetComponent(uid, out TransformComponent? transform))
        {
            origin = transform.Coordinates;
            return true;
        }

        if (OriginCoordinatesKey != null &&
            blackboard.TryGetValue(OriginCoordinatesKey, out EntityCoordinates coords, _entManager) &&
            _entManager.EntityExists(coords.EntityId))
        {
            origin = coords;
            return true;
        }

        return false;
    }
}
