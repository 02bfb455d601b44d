/*
 * Lets an NPC peek at a target. Startup teleports the owner into the open, unoccluded line ahead
 * of where the target faces, turns it toward the target and stores an end time on the blackboard.
 * Update keeps the owner facing the target each tick. Once time runs out, the target turns away,
 * gets close or loses sight of it, Update teleports the owner to a random hidden tile and reports
 * failure. FindPeekSpot and Vanish both rely on Open to accept only real, unblocked grid tiles.
 */
using System.Numerics;
using Content.Server.NPC;
using Content.Server.NPC.HTN;
using Content.Server.NPC.HTN.PrimitiveTasks;
using Content.Shared.Examine;
using Content.Shared.Interaction;
using Content.Shared.Maps;
using Content.Shared.Physics;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Random;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Timing;

namespace Content.Velrivo.Server.NPC.HTN.PrimitiveTasks.Operators;

public sealed partial class PeekAtTargetOperator : HTNOperator
{
    [Dependency] private IEntityManager _entManager = default!;
    [Dependency] private IGameTiming _timing = default!;
    [Dependency] private IRobustRandom _random = default!;

    /// <summary>
    /// Blackboard key for the peek's end time. If it is missing, Update finishes straight away.
    /// </summary>
    private const string EndKey = "PeekEnd";

    [DataField(required: true)]
    public string TargetKey = string.Empty;

    [DataField]
    public float MinRange = 5f;

    [DataField]
    public float MaxRange = 9f;

    [DataField]
    public float Duration = 10f;

    [DataField]
    public float LookAwayAngle = 55f;

    [DataField]
    public float VanishDistance = 3f;

    [DataField]
    public float VanishMinRange = 8f;

    [DataField]
    public float VanishMaxRange = 14f;

    [DataField]
    public int VanishAttempts = 24;

    [DataField]
    public CollisionGroup BlockedBy = CollisionGroup.Impassable;

    private ExamineSystemShared _examine = default!;
    private SharedMapSystem _map = default!;
    private SharedTransformSystem _transform = default!;
    private TurfSystem _turf = default!;

    public override void Initialize(IEntitySystemManager sysManager)
    {
        base.Initialize(sysManager);

        _examine = sysManager.GetEntitySystem<ExamineSystemShared>();
        _map = sysManager.GetEntitySystem<SharedMapSystem>();
        _transform = sysManager.GetEntitySystem<SharedTransformSystem>();
        _turf = sysManager.GetEntitySystem<TurfSystem>();
    }

    public override void Startup(NPCBlackboard blackboard)
    {
        base.Startup(blackboard);

        // Clears an end time left by an earlier run, so a Startup that places nothing makes Update
        // return Finished instead of reusing a stale deadline.
        blackboard.Remove<TimeSpan>(EndKey);

        var owner = blackboard.GetValue<EntityUid>(NPCBlackboard.Owner);
        if (!blackboard.TryGetValue<EntityUid>(TargetKey, out var target, _entManager))
            return;

        // No spot leaves EndKey unset, so the owner is not moved and the first Update finishes.
        if (FindPeekSpot(target) is not { } spot)
            return;

        var targetPos = _transform.GetWorldPosition(target);
        _transform.SetMapCoordinates(owner, spot);
        _transform.SetWorldRotation(owner, (targetPos - spot.Position).ToWorldAngle());

        blackboard.SetValue(EndKey, _timing.CurTime + TimeSpan.FromSeconds(Duration));
    }

    public override HTNOperatorStatus Update(NPCBlackboard blackboard, float frameTime)
    {
        if (!blackboard.TryGetValue<TimeSpan>(EndKey, out var end, _entManager))
            return HTNOperatorStatus.Finished;

        var owner = blackboard.GetValue<EntityUid>(NPCBlackboard.Owner);
        if (!blackboard.TryGetValue<EntityUid>(TargetKey, out var target, _entManager) ||
            !_entManager.EntityExists(target))
            return HTNOperatorStatus.Failed;

        var ownerPos = _transform.GetWorldPosition(owner);
        var targetPos = _transform.GetWorldPosition(target);
        var targetToOwner = ownerPos - targetPos;
        // Negating the target-to-owner vector gives the direction from owner to target.
        _transform.SetWorldRotation(owner, (-targetToOwner).ToWorldAngle());

        var targetFacing = _transform.GetWorldRotation(target).ToWorldVec();

        // The angle between the target's facing and the direction to the owner is compared with
        // LookAwayAngle. The length guard avoids normalizing a zero vector when both stand on the
        // same point. With the default of 55 degrees, an owner straight ahead (0 degrees) is still
        // watched, while one at the target's side (90 degrees) counts as turned away.
        var turnedAway = targetToOwner.LengthSquared() > 1e-6f
                         && MathF.Acos(Math.Clamp(Vector2.Dot(Vector2.Normalize(targetToOwner), targetFacing), -1f, 1f))
                         > MathHelper.DegreesToRadians(LookAwayAngle);
        // With the defaults, the sight check reaches 9 + 14 = 23 units. The owner stays only while
        // all four conditions hold.
        if (_timing.CurTime < end && !turnedAway && targetToOwner.Length() > VanishDistance &&
            _examine.InRangeUnOccluded(target, owner, MaxRange + VanishMaxRange, null))
            return HTNOperatorStatus.Continuing;

        Vanish(owner, target);
        return HTNOperatorStatus.Failed;
    }

    private MapCoordinates? FindPeekSpot(EntityUid target)
    {
        var targetXform = _entManager.GetComponent<TransformComponent>(target);
        // Only targets standing on a grid can be peeked at.
        if (targetXform.GridUid is not { } gridUid || !_entManager.TryGetComponent(gridUid, out MapGridComponent? grid))
            return null;

        var targetPos = _transform.GetMapCoordinates(target, targetXform);
        var direction = _transform.GetWorldRotation(targetXform).ToWorldVec();
        MapCoordinates? spot = null;

        // Walks along the target's facing in half-unit steps and stops at the first tile that is
        // not open, so a spot is never chosen past a wall. Later matches overwrite earlier ones,
        // so the farthest valid tile wins. Example: defaults 5 to 9 with open floor up to 7 units
        // gives the tile at distance 7.
        for (var distance = 1f; distance <= MaxRange; distance += 0.5f)
        {
            var pos = new MapCoordinates(targetPos.Position + direction * distance, targetPos.MapId);
            var tile = _map.TileIndicesFor(gridUid, grid, pos);
            if (!Open(gridUid, grid, tile))
                break;

            var tilePos = new MapCoordinates(_map.GridTileToWorldPos(gridUid, grid, tile), targetPos.MapId);
            // The tile centre must be at least MinRange steps out and visible from the target,
            // with one unit of slack over MaxRange.
            if (distance >= MinRange
                && _examine.InRangeUnOccluded(targetPos, tilePos, MaxRange + 1f, null))
            {
                spot = tilePos;
            }
        }

        return spot;
    }

    private void Vanish(EntityUid owner, EntityUid target)
    {
        var targetXform = _entManager.GetComponent<TransformComponent>(target);
        if (targetXform.GridUid is not { } gridUid || !_entManager.TryGetComponent(gridUid, out MapGridComponent? grid))
            return;

        var targetPos = _transform.GetMapCoordinates(target, targetXform);
        // If every attempt fails, the owner is left where it stands.
        for (var i = 0; i < VanishAttempts; i++)
        {
            var angle = _random.NextFloat(0f, MathF.PI * 2f);
            var distance = _random.NextFloat(VanishMinRange, VanishMaxRange);
            var pos = new MapCoordinates(
                targetPos.Position + new Vector2(MathF.Cos(angle), MathF.Sin(angle)) * distance,
                targetPos.MapId);
            var tile = _map.TileIndicesFor(gridUid, grid, pos);
            if (!Open(gridUid, grid, tile))
                continue;

            var tilePos = new MapCoordinates(_map.GridTileToWorldPos(gridUid, grid, tile), targetPos.MapId);
            // Tiles the target can see are skipped, so the owner reappears out of its sight.
            if (_examine.InRangeUnOccluded(targetPos, tilePos, VanishMaxRange + 1f, null))
                continue;

            _transform.SetMapCoordinates(owner, tilePos);
            return;
        }
    }

    /// <summary>
    /// A tile counts as open when it exists, is not empty space and holds nothing of the BlockedBy
    /// collision group.
    /// </summary>
    private bool Open(EntityUid gridUid, MapGridComponent grid, Vector2i tile)
    {
        return _map.TryGetTileRef(gridUid, grid, tile, out var turf) &&
               !turf.Tile.IsEmpty &&
               !_turf.IsTileBlocked(gridUid, tile, BlockedBy, grid);
    }
}
