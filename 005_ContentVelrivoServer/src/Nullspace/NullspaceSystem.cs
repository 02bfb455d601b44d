/*
 * Runs server-side nullspace maze instances, each a map that holds its players, a maze streamed in
 * chunks, and at most one clown NPC. Every tick, Update drops deleted or timed-out bodies and ends
 * empty maps. It then streams chunks around players and the clown and spends a per-tick budget on
 * queued wall spawns and deletions. Once a client has started the map clock, it also runs
 * footsteps, the clown, lights, silence warnings and maze shifts. TryEnter joins the first
 * populated instance or creates one, preloads the entry chunks and has the mind visit a new body,
 * and RemovePlayer and End undo that. The clown's behaviour comes from its HTN; this system writes
 * his blackboard and reacts to the catch and silence events it raises.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Numerics;
using Content.Velrivo.Shared.Nullspace;
using Content.Velrivo.Server.Nullspace.HTN;
using Content.Server.Mind;
using Content.Server.NPC.Components;
using Content.Server.NPC.HTN;
using Content.Server.NPC.HTN.PrimitiveTasks.Operators.Specific;
using Content.Server.NPC.Systems;
using Content.Shared.Gravity;
using Content.Shared.Maps;
using Content.Shared.Mind;
using Content.Shared.Movement.Components;
using Content.Shared.Movement.Systems;
using Robust.Server.GameStates;
using Robust.Server.Player;
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Enums;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Network;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Velrivo.Server.Nullspace;

[HasDependenciesGenerated]
public sealed class NullspaceSystem : SharedNullspaceSystem
{
    [Dependency] private readonly ITileDefinitionManager _tileDefs = default!;

    /// <summary>
    /// Scratch set of chunk coordinates occupied this call, compared against the stored
    /// instance.Anchors so unchanged occupancy skips all streaming work.
    /// </summary>
    private readonly HashSet<Vector2i> _anchors = new();
    /// <summary>
    /// Filled first and applied afterwards because instance.Chunks cannot be changed while its Keys
    /// are enumerated.
    /// </summary>
    private readonly List<Vector2i> _unload = new();
    /// <summary>
    /// One buffer of Chunk*Chunk tile writes shared by LoadChunk and ProcessChunkQueues; each
    /// clears it before filling.
    /// </summary>
    private readonly List<(Vector2i, Tile)> _tiles = new();
    /// <summary>
    /// Maps to end are collected during the entity query and ended only after it finishes.
    /// </summary>
    private readonly List<EntityUid> _ending = new();
    /// <summary>
    /// Shared by Update and OnPlayerStatusChanged, each of which clears it before use.
    /// </summary>
    private readonly List<EntityUid> _leaving = new();
    /// <summary>
    /// Disturbed light cells to forget, gathered first since DisturbedLights cannot change while it
    /// is enumerated.
    /// </summary>
    private readonly List<Vector2i> _calmed = new();

    /// <summary> Chunk size in tiles. </summary>
    private const int Chunk = NullspaceParams.Chunk;
    /// <summary>
    /// One wall entity is spawned at the centre of every maze wall cell of a loaded chunk.
    /// </summary>
    private static readonly EntProtoId WallPrototype = "NullspaceWall";
    /// <summary>
    /// Every cell of a loaded chunk, walls included, gets this floor tile; unloading sets the cells
    /// back to Tile.Empty.
    /// </summary>
    private static readonly ProtoId<ContentTileDefinition> FloorTile = "Plating";
    /// <summary> At most this many walls spawn or delete per tick, the rest carries over. </summary>
    private const int ChunkBudget = 150;

    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly MovementSpeedModifierSystem _speed = default!;
    [Dependency] private readonly NPCSystem _npc = default!;
    [Dependency] private readonly HTNSystem _htn = default!;

    /// <summary>
    /// Spawned by SpawnClown and stored in instance.Clown, which holds at most one clown per
    /// instance.
    /// </summary>
    private static readonly EntProtoId ClownPrototype = "MobNullspaceClown";

    /// <summary> Scale between world units and the maze's own units. </summary>
    private const float Cell = NullspaceParams.Cell;
    /// <summary> Clowns accelerate instead of snapping between speeds. </summary>
    private const float ClownAcceleration = 20f;
    /// <summary>
    /// Path-distance band, in cells, for relocating a distant or stuck clown; 12 is also the lower
    /// end of the 12 to 50 fallback band in SpawnClown.
    /// </summary>
    private const int RelocatePathMin = 12;
    private const int RelocatePathMax = 24;
    /// <summary> Moving less than this between checks counts as stuck. </summary>
    private const float StuckDistance = 1f;
    /// <summary>
    /// After every stuck check, spawn or relocation, ClownCheckAt is pushed this far ahead.
    /// </summary>
    private static readonly TimeSpan StuckInterval = TimeSpan.FromSeconds(8);
    /// <summary>
    /// Time the clown stays stopped after a catch before UpdateClown lets him resume.
    /// </summary>
    private static readonly TimeSpan FeedTime = TimeSpan.FromSeconds(3);

    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly IPlayerManager _player = default!;
    [Dependency] private readonly IRobustRandom _random = default!;
    [Dependency] private readonly MindSystem _mind = default!;
    [Dependency] private readonly MetaDataSystem _meta = default!;
    [Dependency] private readonly PvsOverrideSystem _pvs = default!;
    [Dependency] private readonly SharedMapSystem _map = default!;
    [Dependency] private readonly SharedTransformSystem _transform = default!;

    /// <summary> Pitch clamp. </summary>
    private const float MaxPitch = 1.45f;

    /// <summary> Spawn distance from the group in cells. </summary>
    private const int JoinPathMin = 6;
    private const int JoinPathMax = 14;

    private static readonly EntProtoId PlayerPrototype = "MobNullspacePlayer";
    /// <summary>
    /// Delay between a catch and Update removing the frozen body from its instance.
    /// </summary>
    private static readonly TimeSpan CaughtTimeout = TimeSpan.FromSeconds(4);

    /// <summary> Spawn yaw is taken from the first one that is open. </summary>
    private static readonly Vector2i[] SpawnFacing =
    {
        new(1, 0), new(0, 1), new(-1, 0), new(0, -1),
    };

    /// <summary>
    /// UpdateHorror runs UpdateSilence at most this often per instance.
    /// </summary>
    private static readonly TimeSpan SilenceCheckInterval = TimeSpan.FromSeconds(0.25);
    /// <summary>
    /// Per-player cooldown written into tracker.SilenceAt each time a silence warning goes out.
    /// </summary>
    private static readonly TimeSpan SilenceRepeat = TimeSpan.FromSeconds(1.5);
    /// <summary>
    /// Duration carried by the NullspaceSilenceEvent sent to the client.
    /// </summary>
    private const float SilenceSeconds = 3f;
    /// <summary>
    /// Seconds of clown travel to look ahead: the reachable ring radius is ceil(speed / Cell *
    /// SilenceLead), at least 1.
    /// </summary>
    private const float SilenceLead = 2.5f;
    /// <summary>
    /// Compared against raw world positions in UpdateSilence, not Cell-scaled ones.
    /// </summary>
    private const float SilenceRange = 16f;
    /// <summary>
    /// Radius, in the same raw world units, within which ChunkSeen tests line of sight from a
    /// player.
    /// </summary>
    private const float ShiftSightRange = 14f;

    /// <summary> Keep the chunks around everyone and drop the rest. </summary>
    private void StreamChunks(Entity<NullspaceInstanceComponent, NullspaceMapComponent, MapGridComponent> ent,
        NullspaceMaze maze, bool immediate, Vector2i? extraCell = null)
    {
        var (_, instance, map, grid) = ent;

        // One anchor per distinct chunk holding a live player, the live clown or the optional
        // extra cell; several bodies in one chunk collapse to one anchor.
        _anchors.Clear();
        foreach (var body in instance.Players)
        {
            if (TerminatingOrDeleted(body))
                continue;

            _anchors.Add(ChunkOf(CellOf(_transform.GetWorldPosition(body))));
        }

        if (instance.Clown is { } clown && !TerminatingOrDeleted(clown))
        {
            _anchors.Add(ChunkOf(CellOf(_transform.GetWorldPosition(clown))));
        }

        if (extraCell is { } cell)
        {
            _anchors.Add(ChunkOf(cell));
        }

        // With unchanged occupancy there is nothing to load or unload. Immediate calls skip this
        // shortcut so the extra cell's chunks are always built at once.
        if (!immediate && instance.Anchors.SetEquals(_anchors))
            return;

        // A copy is kept on the instance because ShiftChunk reads it to avoid reshaping chunks
        // that hold a body.
        instance.Anchors.Clear();
        instance.Anchors.UnionWith(_anchors);

        // Loads the 3x3 block around each anchor; anchor (0, 0) needs chunks (-1, -1) through (1,
        // 1).
        foreach (var anchor in _anchors)
        {
            for (var y = -1; y <= 1; y++)
            {
                for (var x = -1; x <= 1; x++)
                {
                    var chunk = anchor + new Vector2i(x, y);
                    if (!instance.Chunks.ContainsKey(chunk))
                    {
                        LoadChunk(ent, maze, chunk, immediate);
                    }
                }
            }
        }

        // Unloading uses Chebyshev distance 2 against load distance 1, so a chunk stays until
        // every anchor is at least 3 away. With anchor (0, 0), chunk (2, 1) stays and (3, 0)
        // unloads, and a body pacing across a border does not reload chunks each time.
        _unload.Clear();
        foreach (var chunk in instance.Chunks.Keys)
        {
            var near = false;
            foreach (var anchor in _anchors)
            {
                if (Math.Max(Math.Abs(chunk.X - anchor.X), Math.Abs(chunk.Y - anchor.Y)) <= 2)
                {
                    near = true;
                    break;
                }
            }

            if (!near)
            {
                _unload.Add(chunk);
            }
        }

        foreach (var chunk in _unload)
        {
            // The chunk's wall list moves to the unload queue, where ProcessChunkQueues deletes it
            // under budget. BumpVariant makes the chunk regenerate with a different layout when it
            // loads again.
            if (instance.Chunks.Remove(chunk, out var data))
            {
                instance.PendingUnloads.Enqueue(new NullspaceUnload(chunk, data.Entities));
                BumpVariant(map, maze, chunk);
            }
        }

        // The map component is dirtied because BumpVariant changed its ChunkVariants and
        // VariantVersion.
        if (_unload.Count > 0)
        {
            Dirty(ent.Owner, map);
        }
    }

    /// <summary>
    /// Floors a whole chunk in one SetTiles call, then either spawns every wall now or queues each
    /// wall cell tagged with the chunk's new generation.
    /// </summary>
    private void LoadChunk(Entity<NullspaceInstanceComponent, NullspaceMapComponent, MapGridComponent> ent,
        NullspaceMaze maze, Vector2i chunk, bool immediate)
    {
        var (_, instance, _, grid) = ent;

        var floor = new Tile(_tileDefs[FloorTile].TileId);
        // The chunk's lowest-corner cell: chunk (-1, 2) starts at cell (-Chunk, 2 * Chunk), and
        // FloorDiv in ChunkOf maps those cells back to the same chunk.
        var origin = chunk * Chunk;

        _tiles.Clear();
        for (var y = 0; y < Chunk; y++)
        {
            for (var x = 0; x < Chunk; x++)
            {
                _tiles.Add((origin + new Vector2i(x, y), floor));
            }
        }

        _map.SetTiles(ent.Owner, grid, _tiles);

        // ChunkGeneration increases on every load across the instance. A queued spawn carries the
        // value, so spawns left from an earlier load of the same coordinate are dropped after an
        // unload-and-reload or a shift.
        var data = new NullspaceChunk(++instance.ChunkGeneration);
        // Registered before any wall spawns, replacing an older entry, so ProcessChunkQueues can
        // match queued spawns by generation.
        ent.Comp1.Chunks[chunk] = data;

        foreach (var (cell, _) in _tiles)
        {
            if (!maze.IsWall(cell))
                continue;

            // Immediate loading is used when a body is about to be placed here, so its walls exist
            // before it appears.
            if (immediate)
            {
                data.Entities.Add(Spawn(WallPrototype, new EntityCoordinates(ent.Owner, (Vector2)cell + new Vector2(0.5f, 0.5f))));
            }
            else
            {
                ent.Comp1.PendingSpawns.Enqueue(new NullspacePendingSpawn(chunk, data.Generation, cell));
            }
        }
    }

    /// <summary>
    /// Spends one ChunkBudget per tick on queued wall spawns first and then on unload deletions.
    /// Example: 100 pending spawns and an unload of 80 walls give 100 spawns and 50 deletions, and
    /// the remaining 30 deletions wait for the next tick.
    /// </summary>
    private void ProcessChunkQueues(Entity<NullspaceInstanceComponent, NullspaceMapComponent, MapGridComponent> ent)
    {
        var instance = ent.Comp1;
        var budget = ChunkBudget;

        while (budget > 0 && instance.PendingSpawns.TryDequeue(out var spawn))
        {
            // Stale or unloaded spawns are skipped without spending budget.
            if (!instance.Chunks.TryGetValue(spawn.Chunk, out var data) || data.Generation != spawn.Generation)
                continue;

            data.Entities.Add(Spawn(WallPrototype, new EntityCoordinates(ent.Owner, (Vector2)spawn.Cell + new Vector2(0.5f, 0.5f))));
            budget--;
        }

        while (budget > 0 && instance.PendingUnloads.TryPeek(out var unload))
        {
            // Deletes from the end of the list so RemoveAt never shifts elements; the list shrinks
            // in place, so a later tick resumes where this one stopped.
            while (budget > 0 && unload.Entities.Count > 0)
            {
                var last = unload.Entities.Count - 1;
                QueueDel(unload.Entities[last]);
                unload.Entities.RemoveAt(last);
                budget--;
            }

            // A partly drained unload stays at the head of the queue, so unloads finish strictly
            // in order.
            if (unload.Entities.Count > 0)
                break; // budget spent

            instance.PendingUnloads.Dequeue();

            // a chunk unloaded and loaded again before the clear got here: everything it
            // held is queued for deletion, so clearing the tiles would leave a hole
            if (instance.Chunks.ContainsKey(unload.Chunk))
                continue;

            // Tiles are cleared only after all of the chunk's walls are queued for deletion, and
            // the whole chunk is cleared at once outside the budget.
            var origin = unload.Chunk * Chunk;
            _tiles.Clear();
            for (var y = 0; y < Chunk; y++)
            {
                for (var x = 0; x < Chunk; x++)
                {
                    _tiles.Add((origin + new Vector2i(x, y), Tile.Empty));
                }
            }

            _map.SetTiles(ent.Owner, ent.Comp3, _tiles);
        }
    }

    /// <summary>
    /// Floor division keeps negative cells in the right chunk: cell (-1, 0) belongs to chunk (-1,
    /// 0), whereas truncating division would give (0, 0).
    /// </summary>
    private static Vector2i ChunkOf(Vector2i cell) => new(
        NullspaceMaze.FloorDiv(cell.X, Chunk),
        NullspaceMaze.FloorDiv(cell.Y, Chunk));

    /// <summary>
    /// time is seconds since the map's StartTime and is used only for ClownSpawnAt; resume and
    /// stuck timers use CurTime. Without a clown, it spawns one once time passes ClownSpawnAt and a
    /// huntable player exists. Otherwise it keeps the hunt target on the nearest huntable player
    /// and relocates him when he is too far from that target or stuck.
    /// </summary>
    private void UpdateClown(Entity<NullspaceInstanceComponent, NullspaceMapComponent> ent, NullspaceMaze maze, float time)
    {
        var instance = ent.Comp1;

        if (instance.Clown is not { } clown)
        {
            // With nobody huntable this simply retries on the next tick.
            if (time >= instance.ClownSpawnAt && RandomActivePlayer(instance) is { } victim)
            {
                SpawnClown(ent, maze, victim);
            }

            return;
        }

        // If the stored clown is deleted, or lacks his clown or HTN component, nothing more
        // happens this tick.
        if (TerminatingOrDeleted(clown) || !TryComp(clown, out NullspaceClownComponent? state)
            || !TryComp(clown, out HTNComponent? htn))
        {
            return;
        }

        var now = _timing.CurTime;

        // a catch holds him until ClownResumeAt
        if (instance.ClownResumeAt is { } resume)
        {
            if (now < resume)
                return;

            // Resuming after a catch clears the timer and the Chasing flag and returns him to
            // Walk, using the SpawnTime saved in SpawnClown. It then re-enables the HTN that
            // OnClownHtnEvent disabled.
            instance.ClownResumeAt = null;
            _npc.SetBlackboard(clown, "Chasing", false);
            SetClownState(clown, NullspaceClownState.Walk, htn.Blackboard.GetValueOrDefault<TimeSpan>("SpawnTime", EntityManager));
            _htn.SetHTNEnabled((clown, htn), true);
        }

        var clownPos = _transform.GetWorldPosition(clown);

        // No huntable player means no retargeting and no relocation.
        if (NearestActivePlayer(instance, clownPos) is not EntityUid target)
            return;

        // The blackboard is written only when the nearest target changes.
        if (!htn.Blackboard.TryGetValue<EntityUid>("HuntTarget", out var cached, EntityManager) || cached != target)
        {
            _npc.SetBlackboard(clown, "HuntTarget", target);
        }

        // No relocation while he charges, holds a catch or pauses.
        if (state.State is NullspaceClownState.Charge or NullspaceClownState.Caught or NullspaceClownState.Pause)
            return;

        // the target's chunk is out of reach of his, get back in its path
        var targetPos = _transform.GetWorldPosition(target) * Cell;
        // targetPos is Cell-scaled for TryPickClownCell, so it is divided back here to get a world
        // position for CellOf.
        var targetChunk = ChunkOf(CellOf(targetPos / Cell));
        var clownChunk = ChunkOf(CellOf(clownPos));
        // Chebyshev chunk distance above 1 puts the target outside the 3x3 block around the clown;
        // target chunk (3, 0) and clown chunk (1, 0) give 2, so he relocates.
        var outside = Math.Max(Math.Abs(targetChunk.X - clownChunk.X), Math.Abs(targetChunk.Y - clownChunk.Y)) > 1;

        // barely moved since the last check and not idling at spawn
        var stuck = false;
        // Stuck is judged once per StuckInterval: moving under StuckDistance since the previous
        // check counts, unless the blackboard still holds SpawnIdle. For example, 0.6 units moved
        // in 8 seconds counts as stuck.
        if (now >= instance.ClownCheckAt)
        {
            stuck = !htn.Blackboard.ContainsKey("SpawnIdle")
                && (clownPos - instance.ClownCheckPosition).Length() < StuckDistance;

            instance.ClownCheckPosition = clownPos;
            instance.ClownCheckAt = now + StuckInterval;
        }

        if (outside || stuck)
        {
            RelocateClown(ent, maze, (clown, htn), targetPos);
        }
    }

    /// <summary>
    /// Picks uniformly among non-frozen live players and returns null when none qualify.
    /// </summary>
    private EntityUid? RandomActivePlayer(NullspaceInstanceComponent instance)
    {
        var candidates = new List<EntityUid>();
        foreach (var player in instance.Players.Where(IsHuntable))
        {
            candidates.Add(player);
        }

        return candidates.Count > 0 ? _random.Pick(candidates) : null;
    }

    /// <summary>
    /// Compares squared distances, and because of the &gt;= test a tie keeps the player found
    /// first.
    /// </summary>
    private EntityUid? NearestActivePlayer(NullspaceInstanceComponent instance, Vector2 from)
    {
        EntityUid? best = null;
        var bestDistance = float.MaxValue;

        foreach (var player in instance.Players)
        {
            if (!IsHuntable(player))
                continue;

            var distance = (_transform.GetWorldPosition(player) - from).LengthSquared();
            if (distance >= bestDistance)
                continue;

            bestDistance = distance;
            best = player;
        }

        return best;
    }

    /// <summary> Not deleted and not frozen. </summary>
    private bool IsHuntable(EntityUid body) =>
        !TerminatingOrDeleted(body)
        && TryComp(body, out NullspacePlayerComponent? player)
        && !player.Frozen;

    /// <summary> Out of sight and as near the hunt as the walls allow. </summary>
    private void RelocateClown(Entity<NullspaceInstanceComponent, NullspaceMapComponent> ent, NullspaceMaze maze,
        Entity<HTNComponent> clown, Vector2 targetPos)
    {
        // If no cell lies in the band, the clown stays where he is until a later check tries
        // again.
        if (!TryPickClownCell(ent.Comp1, maze, targetPos, RelocatePathMin, RelocatePathMax, out var next))
            return;

        var pos = (Vector2) next + new Vector2(0.5f, 0.5f);
        _transform.SetCoordinates(clown, new EntityCoordinates(ent.Owner, pos));

        // a fresh plan, the old task sits behind the timer it was waiting out
        _htn.SetHTNEnabled(clown, false);
        _htn.SetHTNEnabled(clown, true);

        // The stuck baseline restarts from the new cell with a full interval, so the next check
        // measures only movement after the jump.
        ent.Comp1.ClownCheckPosition = pos;
        ent.Comp1.ClownCheckAt = _timing.CurTime + StuckInterval;
    }

    /// <summary> A cell <paramref name="min"/> to <paramref name="max"/> walk cells from <paramref name="targetPos"/>, out of sight from every player if possible. </summary>
    private bool TryPickClownCell(NullspaceInstanceComponent instance, NullspaceMaze maze, Vector2 targetPos, int min, int max, out Vector2i cell)
    {
        // targetPos arrives Cell-scaled. Candidates at walking distance min to max from the
        // target's cell are kept only if their chunk is within one chunk of the target's, the 3x3
        // block streamed around a player anchor. Cells no live player can see are preferred,
        // visible ones are used if there is no hidden one, and false is returned when the band is
        // empty.
        var target = CellOf(targetPos / Cell);
        var targetChunk = ChunkOf(target);

        var near = NullspacePathfinding.CellsAtDistance(maze, target, min, max)
            .Where(c => { var k = ChunkOf(c); return Math.Max(Math.Abs(k.X - targetChunk.X), Math.Abs(k.Y - targetChunk.Y)) <= 1; })
            .ToList();

        var hidden = near.Where(c => !SeenByAnyone(instance, maze, c)).ToList();
        var pool = hidden.Count > 0 ? hidden : near;
        if (pool.Count == 0)
        {
            cell = default;
            return false;
        }

        cell = _random.Pick(pool);
        return true;
    }

    /// <summary>
    /// Unlike IsHuntable, this counts frozen players; any one clear line from the cell centre to a
    /// live body means seen.
    /// </summary>
    private bool SeenByAnyone(NullspaceInstanceComponent instance, NullspaceMaze maze, Vector2i cell)
    {
        foreach (var body in instance.Players)
        {
            if (TerminatingOrDeleted(body))
                continue;

            var pos = _transform.GetWorldPosition(body);
            if (maze.LineClear(cell.X + 0.5f, cell.Y + 0.5f, pos.X, pos.Y))
                return true;
        }

        return false;
    }

    /// <summary> Spawns the clown out of sight of the victim and announces him with a chime. </summary>
    private void SpawnClown(Entity<NullspaceInstanceComponent, NullspaceMapComponent> ent, NullspaceMaze maze, EntityUid victim)
    {
        // Cell-scaled, as TryPickClownCell expects.
        var victimPos = _transform.GetWorldPosition(victim) * Cell;

        // The configured spawn band is tried first, then the wider 12 to 50 band. If both are
        // empty, Clown stays null and UpdateClown retries on the next tick.
        if (!TryPickClownCell(ent.Comp1, maze, victimPos, NullspaceParams.ClownSpawnPathMin, NullspaceParams.ClownSpawnPathMax, out var cell)
            && !TryPickClownCell(ent.Comp1, maze, victimPos, RelocatePathMin, 50, out cell))
            return;

        // load the chunks around the spawn cell before spawning
        var cellCenter = (Vector2) cell + new Vector2(0.5f, 0.5f);
        // The spawn cell is passed as an extra anchor so its chunks and walls exist immediately,
        // even far from any player.
        StreamChunks((ent.Owner, ent.Comp1, ent.Comp2, Comp<MapGridComponent>(ent)), maze, immediate: true, extraCell: cell);

        var clown = Spawn(ClownPrototype, new EntityCoordinates(ent.Owner, cellCenter));
        ent.Comp1.Clown = clown;
        // The stuck baseline starts at the spawn cell, with the first check one StuckInterval
        // away.
        ent.Comp1.ClownCheckPosition = cellCenter;
        ent.Comp1.ClownCheckAt = _timing.CurTime + StuckInterval;
        var spawned = _timing.CurTime;
        // Blackboard keys for the HTN: NextHonk falls 14 to 22 seconds and NextPeek 30 to 50
        // seconds after spawn, and SpawnIdle is a random 6 to 10 value.
        _npc.SetBlackboard(clown, "HuntTarget", victim);
        _npc.SetBlackboard(clown, "SpawnTime", spawned);
        _npc.SetBlackboard(clown, "NextHonk", spawned + TimeSpan.FromSeconds(_random.NextFloat(14f, 22f)));
        _npc.SetBlackboard(clown, "SpawnIdle", _random.NextFloat(6f, 10f));
        _npc.SetBlackboard(clown, "NextPeek", spawned + TimeSpan.FromSeconds(_random.NextFloat(30f, 50f)));

        foreach (var player in ent.Comp1.Players)
        {
            // Only bodies with a tracker whose user has a session get the override and the chime.
            if (!TryComp(player, out NullspaceTrackerComponent? tracker)
                || !_player.TryGetSessionById(tracker.User, out var session))
                continue;

            // The override sends the clown to this session regardless of distance; TryEnter adds
            // the same override for players who join later.
            _pvs.AddSessionOverride(clown, session);

            // the chime comes roughly from the clown's direction
            var listenerPos = _transform.GetWorldPosition(player) * Cell;
            // Both points are in meters. The direction to him is jittered by
            // up to 0.8 rad (about 46 degrees) each way and the chime placed 12 to 18 m out along
            // it.
            var angle = MathF.Atan2(cellCenter.Y * Cell - listenerPos.Y, cellCenter.X * Cell - listenerPos.X)
                + _random.NextFloat(-0.8f, 0.8f);
            // Example: a listener at (0, 0), the clown due east, +0.3 rad of jitter and a 15 m
            // draw place the chime near (14.3, 4.4).
            var chimePos = listenerPos + new Vector2(MathF.Cos(angle), MathF.Sin(angle)) * _random.NextFloat(12f, 18f);
            // Played for this session only, with the position mapped back through ToCoordinates on
            // the map.
            var chime = _audio.PlayStatic(NullspaceAudio.Chime, Filter.SinglePlayer(session),
                SharedNullspaceSystem.ToCoordinates(ent.Owner, chimePos), true, NullspaceAudio.Positional(
                    1.6f,
                    _random.NextFloat(0.84f, 0.92f),
                    18f,
                    1.2f,
                    60f,
                    false));
            Unoccluded(chime);
            ApplyReverb(chime);
        }
    }

    /// <summary> Sets the clown state and target and, on a state change, his speed. </summary>
    public bool SetClownState(EntityUid clown, NullspaceClownState state, TimeSpan spawned, EntityUid? target = null)
    {
        // Returns true only when the state changes. A target-only change still updates and dirties
        // the component but leaves speed alone, and an identical state and target change nothing.
        if (!TryComp(clown, out NullspaceClownComponent? comp))
            return false;

        if (comp.State == state && comp.Target == target)
            return false;

        var changed = comp.State != state;
        comp.State = state;
        comp.Target = target;
        Dirty(clown, comp);

        if (!changed)
            return false;

        // The speed comes from the state and seconds since spawned, divided by Cell. The catch
        // path passes TimeSpan.Zero, and its Caught speed is 0 whatever the time.
        var speed = ClownSpeed(state, (float) (_timing.CurTime - spawned).TotalSeconds) / Cell;
        _speed.ChangeBaseSpeed(clown, speed, speed, ClownAcceleration);
        return true;
    }

    /// <summary> Plays the stinger for the quarry's player only. </summary>
    public void Stinger(EntityUid quarry)
    {
        // Nothing plays when no session is attached to the quarry.
        if (_player.TryGetSessionByEntity(quarry, out var session))
        {
            _audio.PlayGlobal(NullspaceAudio.Stinger, session, NullspaceAudio.Global(0.75f, 1f, false));
        }
    }

    /// <summary> Speed per state before dividing by <see cref="Cell"/>. </summary>
    private static float ClownSpeed(NullspaceClownState state, float aliveSeconds) => state switch
    {
        NullspaceClownState.Charge => MathF.Min(NullspaceParams.ClownChaseSpeedCap, NullspaceParams.ClownChaseSpeed + NullspaceParams.ClownChaseRampPerMin * aliveSeconds / 60f),
        NullspaceClownState.Drift => 2.5f,
        NullspaceClownState.Caught or NullspaceClownState.Pause => 0f,
        _ => NullspaceParams.ClownHuntSpeed,
    };

    /// <summary> A noise within earshot and a short walk sends him to search where it came from. </summary>
    private void Hear(Entity<NullspaceInstanceComponent> instance, NullspaceMaze maze, Vector2 position, float radius)
    {
        // Charging or caught clowns ignore noise, as do instances without a clown that has an HTN.
        // position and radius are Cell-scaled.
        if (instance.Comp.Clown is not { } clown
            || !TryComp(clown, out NullspaceClownComponent? state)
            || !HasComp<HTNComponent>(clown)
            || state.State is NullspaceClownState.Charge or NullspaceClownState.Caught)
            return;

        // Scaled to match position before the straight-line earshot test.
        var clownPos = _transform.GetWorldPosition(clown) * Cell;
        if ((position - clownPos).Length() > radius)
            return;

        var target = CellOf(position / Cell);
        // Besides being in earshot, the noise must be reachable: with radius 10, a path whose
        // Count * Cell exceeds 15 is ignored, so a sound behind a long detour goes unheard. No
        // path within the 1500 search limit also drops it.
        var path = NullspacePathfinding.FindPath(maze, CellOf(clownPos / Cell), target, 1500);
        if (path == null || path.Count * Cell > radius * 1.5f)
            return;

        // The HTN searches the centre of the noise cell until ClownSearchTime seconds from now,
        // and SearchFresh marks the spot as new.
        _npc.SetBlackboard(clown, "SearchCoordinates", new EntityCoordinates(instance.Owner, (Vector2) target + new Vector2(0.5f, 0.5f)));
        _npc.SetBlackboard(clown, "SearchUntil", _timing.CurTime + TimeSpan.FromSeconds(NullspaceParams.ClownSearchTime));
        _npc.SetBlackboard(clown, "SearchFresh", true);
    }

    /// <summary> Silence requests and catches raised by the clown's HTN. </summary>
    [SubscribeLocalEvent]
    private void OnClownHtnEvent(Entity<NullspaceClownComponent> clown, ref HTNRaisedEvent args)
    {
        // A silence request from the HTN goes to the quarry like an UpdateSilence warning and
        // restarts that player's cooldown.
        if (args.Args is NullspaceSilenceRequest
            && args.Target is { } quarry
            && TryComp(quarry, out NullspaceTrackerComponent? quarryTracker))
        {
            SendSilence(quarry, quarryTracker);
            return;
        }

        // A catch counts only for a non-frozen body of the clown's own instance that has both
        // player and tracker components.
        if (args.Args is NullspaceCatchEvent
            && args.Target is { } hit
            && TryGetMap(clown, out var map)
            && TryComp(map, out NullspaceInstanceComponent? instance)
            && instance.Players.Contains(hit)
            && TryComp(hit, out NullspacePlayerComponent? player)
            && TryComp(hit, out NullspaceTrackerComponent? tracker)
            && !player.Frozen)
        {
            // Frozen bodies are ignored by OnLook, UpdateSteps and IsHuntable, and Update removes
            // this one once LeaveAt passes.
            player.Frozen = true;
            Dirty(hit, player);

            tracker.LeaveAt = _timing.CurTime + CaughtTimeout;

            // Caught sets his speed to 0 and the HTN is switched off; after FeedTime, UpdateClown
            // restores Walk and the HTN.
            SetClownState(clown, NullspaceClownState.Caught, TimeSpan.Zero, hit);

            if (TryComp<HTNComponent>(clown, out var htn))
                htn.Enabled = false;

            instance.ClownResumeAt = _timing.CurTime + FeedTime;
        }
    }

    public override void Initialize()
    {
        base.Initialize();

        // Removed again in Shutdown so the manager keeps no reference to this system.
        _player.PlayerStatusChanged += OnPlayerStatusChanged;
    }

    public override void Shutdown()
    {
        base.Shutdown();

        _player.PlayerStatusChanged -= OnPlayerStatusChanged;
    }

    /// <summary> Puts the session's mind into a nullspace body, joining a live instance or creating one. </summary>
    public bool TryEnter(ICommonSession session, float? clownDelay,
        [NotNullWhen(false)] out string? error)
    {
        // Error values are localization keys and are non-null exactly when false is returned.
        error = null;

        if (session.AttachedEntity is not { } currentBody)
        {
            error = "cmd-nullspace-not-in-game";
            return false;
        }

        if (HasComp<NullspacePlayerComponent>(currentBody))
        {
            error = "cmd-nullspace-already";
            return false;
        }

        if (!_mind.TryGetMind(session.UserId, out var mindId, out var mind))
        {
            error = "cmd-nullspace-no-mind";
            return false;
        }

        // A mind already visiting elsewhere is brought home first, so Visit below moves it into
        // the new body.
        if (mind.VisitingEntity is not null)
        {
            _mind.UnVisit(mindId.Value, mind);
        }

        // join the live instance if there is one
        var instance = FindInstance() ?? CreateInstance(clownDelay);
        var maze = GetMaze(instance.Comp2);

        // On a fresh map this is (1, 1); otherwise it is a cell 6 to 14 path steps from a random
        // live player.
        var cell = PickEntryCell(instance, maze);

        // load the chunks around the entry cell before spawning the body
        StreamChunks(instance, maze, immediate: true, extraCell: cell);

        // face the first open direction
        var yaw = Angle.Zero;
        // Faces the first non-wall neighbour in the order +X, +Y, -X, -Y. Atan2(-dx, dy) gives 0
        // for (0, 1) and -pi/2 for (1, 0), and yaw stays zero when all four are walls.
        foreach (var dir in SpawnFacing)
        {
            if (!maze.IsWall(cell + dir))
            {
                yaw = new Angle(MathF.Atan2(-dir.X, dir.Y));
                break;
            }
        }

        var player = Spawn(PlayerPrototype, new EntityCoordinates(instance, (Vector2) cell + new Vector2(0.5f, 0.5f)));
        var nc = Comp<NullspacePlayerComponent>(player);
        nc.Yaw = yaw;
        nc.PrevYaw = yaw;
        // The body's rotation is yaw plus pi, the same offset OnLook applies.
        _transform.SetLocalRotation(player, yaw + Math.PI);

        // The tracker ties the body to its user and map for RemovePlayer, disconnect handling,
        // sounds and silence warnings.
        var tracker = EnsureComp<NullspaceTrackerComponent>(player);
        tracker.User = session.UserId;
        tracker.Map = instance;

        instance.Comp1.Players.Add(player);

        // A clown already hunting is sent to the newcomer's session as well.
        if (instance.Comp1.Clown is { } clown && !TerminatingOrDeleted(clown))
        {
            _pvs.AddSessionOverride(clown, session);
        }

        // The mind visits rather than transfers, so RemovePlayer can UnVisit it back to its
        // original body.
        _mind.Visit(mindId.Value, player, mind);
        return true;
    }

    /// <summary> The first live map with anyone in it, so the player joins instead of replacing. </summary>
    private Entity<NullspaceInstanceComponent, NullspaceMapComponent, MapGridComponent>? FindInstance()
    {
        // Maps with no players are passed over; Update ends them on its next pass.
        var query = EntityQueryEnumerator<NullspaceInstanceComponent, NullspaceMapComponent, MapGridComponent>();
        while (query.MoveNext(out var uid, out var instance, out var map, out var grid))
        {
            if (!TerminatingOrDeleted(uid) && instance.Players.Count > 0)
                return (uid, instance, map, grid);
        }

        return null;
    }

    /// <summary> Fresh map without chunks, players stream in. </summary>
    private Entity<NullspaceInstanceComponent, NullspaceMapComponent, MapGridComponent> CreateInstance(float? clownDelay)
    {
        // A new map with a grid, inherent gravity, a random maze seed and no chunks; chunks arrive
        // through StreamChunks.
        var map = _map.CreateMap(out _, runMapInit: true);
        _meta.SetEntityName(map, "nullspace");

        var grid = EnsureComp<MapGridComponent>(map);

        var gravity = EnsureComp<GravityComponent>(map);
        gravity.Enabled = true;
        gravity.Inherent = true;
        Dirty(map, gravity);

        var nmap = EnsureComp<NullspaceMapComponent>(map);

        // Dirtied so the seed is networked with the map component.
        nmap.Seed = _random.Next();
        Dirty(map, nmap);

        var instance = EnsureComp<NullspaceInstanceComponent>(map);
        // ClownSpawnAt is compared with seconds since StartTime, so a clownDelay of 30 spawns him
        // 30 seconds after the first client reports ready.
        instance.ClownSpawnAt = clownDelay ?? _random.NextFloat(NullspaceParams.ClownSpawnMin, NullspaceParams.ClownSpawnMax);

        return (map, instance, nmap, grid);
    }

    /// <summary> A walkable cell near a random player, else (1, 1). </summary>
    private Vector2i PickEntryCell(Entity<NullspaceInstanceComponent, NullspaceMapComponent, MapGridComponent> instance, NullspaceMaze maze)
    {
        // Deleted bodies are skipped; with no one left, the fixed cell (1, 1) is used.
        var bodies = instance.Comp1.Players
            .Where(p => !TerminatingOrDeleted(p))
            .ToList();
        if (bodies.Count == 0)
            return new Vector2i(1, 1);

        var center = CellOf(_transform.GetWorldPosition(_random.Pick(bodies)));

        var ring = NullspacePathfinding.CellsAtDistance(maze, center, JoinPathMin, JoinPathMax);

        // If no cell lies 6 to 14 steps away, the chosen player's own cell is used.
        return ring.Count > 0 ? _random.Pick(ring) : center;
    }

    // ---------------------------------------------------------------- lifecycle

    /// <summary> Drops a body from its instance, returns the mind and deletes the body. </summary>
    public void RemovePlayer(EntityUid body)
    {
        // Bodies without a tracker are left untouched. The mind is unvisited only if it is still
        // visiting this body, and deletion is queued.
        if (!TryComp(body, out NullspaceTrackerComponent? tracker))
            return;

        if (TryComp(tracker.Map, out NullspaceInstanceComponent? instance))
        {
            instance.Players.Remove(body);
        }

        if (_mind.TryGetMind(tracker.User, out var mindId, out var mind)
            && mind.VisitingEntity == body)
        {
            _mind.UnVisit(mindId.Value, mind);
        }

        QueueDel(body);
    }

    /// <summary> Removes every player and deletes the map. </summary>
    public void End(EntityUid mapUid)
    {
        if (!TryComp(mapUid, out NullspaceInstanceComponent? instance)
            || TerminatingOrDeleted(mapUid))
            return;

        // A copy is iterated because RemovePlayer removes each body from Players.
        foreach (var body in instance.Players.ToList())
        {
            RemovePlayer(body);
        }

        QueueDel(mapUid);
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        _ending.Clear();
        var time = _timing.CurTime;

        var query = EntityQueryEnumerator<NullspaceInstanceComponent, NullspaceMapComponent, MapGridComponent>();
        while (query.MoveNext(out var uid, out var instance, out var map, out var grid))
        {
            _leaving.Clear();
            // A body leaves if it is deleted or if the LeaveAt set by a catch has passed.
            foreach (var player in instance.Players)
            {
                // a deleted body counts as left
                if (!TerminatingOrDeleted(player))
                {
                    if (TryComp<NullspaceTrackerComponent>(player, out var leavingTracker)
                        && leavingTracker.LeaveAt is { } leaveAt
                        && time >= leaveAt)
                    {
                        // caught and timed out
                        _leaving.Add(player);
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    _leaving.Add(player);
                }
            }

            foreach (var player in _leaving)
            {
                // Removed here as well because RemovePlayer cannot reach the instance through a
                // deleted body's tracker.
                instance.Players.Remove(player);
                RemovePlayer(player);
            }

            // An empty instance is ended after the query loop, together with any others.
            if (instance.Players.Count == 0)
            {
                _ending.Add(uid);
                continue;
            }

            var ent = (uid, instance, map, grid);
            var maze = GetMaze(map);

            // Streaming and chunk queues run before StartTime is set, so the maze is built while
            // clients get ready.
            StreamChunks(ent, maze, immediate: false);
            ProcessChunkQueues(ent);

            // Footsteps, clown, lights and horror all wait for OnStart to set the clock.
            if (map.StartTime is not { } started)
                continue;

            // Seconds since start drive both clown spawn timing and the darkness level passed to
            // the lights.
            var aliveTime = (float) (time - started).TotalSeconds;
            foreach (var body in instance.Players)
            {
                UpdateSteps((uid, instance), maze, body, frameTime);
            }

            UpdateClown((uid, instance, map), maze, aliveTime);

            UpdateLights((uid, instance, map), maze, NullspaceParams.Darkness(aliveTime));

            UpdateHorror(ent, maze);
        }

        foreach (var uid in _ending)
        {
            End(uid);
        }
    }

    /// <summary> A disconnected player leaves every instance. </summary>
    private void OnPlayerStatusChanged(object? sender, SessionStatusEventArgs args)
    {
        // Only disconnection matters here. Trackers in every instance are checked, and the matches
        // are collected before removal.
        if (args.NewStatus != SessionStatus.Disconnected)
            return;

        _leaving.Clear();
        var query = EntityQueryEnumerator<NullspaceTrackerComponent>();
        while (query.MoveNext(out var uid, out var tracker))
        {
            if (tracker.User == args.Session.UserId)
            {
                _leaving.Add(uid);
            }
        }

        foreach (var uid in _leaving)
        {
            RemovePlayer(uid);
        }
    }

    [SubscribeNetworkEvent]
    private void OnLook(NullspaceLookEvent ev, EntitySessionEventArgs args)
    {
        // Non-finite angles and frozen players are rejected before anything is applied.
        if (args.SenderSession.AttachedEntity is not { } body
            || !TryComp(body, out NullspacePlayerComponent? player)
            || !float.IsFinite(ev.Yaw) || !float.IsFinite(ev.Pitch)
            || player.Frozen)
            return;

        // Yaw is applied as sent; pitch is clamped to plus or minus 1.45 rad, so 2.0 becomes 1.45.
        player.Yaw = new Angle(ev.Yaw);
        _transform.SetLocalRotation(body, player.Yaw + Math.PI);

        var pitch = Math.Clamp(ev.Pitch, -MaxPitch, MaxPitch);
        // Pitch changes under 0.01 rad are dropped to avoid dirtying the component for tiny mouse
        // moves.
        if (MathF.Abs(pitch - player.Pitch) < 0.01f)
            return;

        player.Pitch = pitch;
        Dirty(body, player);
    }

    /// <summary> The first client to report ready starts the map's clock. </summary>
    [SubscribeNetworkEvent]
    private void OnStart(NullspaceStartEvent ev, EntitySessionEventArgs args)
    {
        // Only a nullspace body on a map whose clock has not started can set StartTime, so it is
        // set once.
        if (args.SenderSession.AttachedEntity is not { } body
            || !HasComp<NullspacePlayerComponent>(body)
            || !TryGetMap(body, out var map)
            || map.Comp.StartTime != null)
            return;

        map.Comp.StartTime = _timing.CurTime;
        Dirty(map);
    }

    /// <summary> Footsteps and the noise they make. </summary>
    private void UpdateSteps(Entity<NullspaceInstanceComponent> instance, NullspaceMaze maze, EntityUid body, float frameTime)
    {
        // Positions are Cell-scaled. The first call per body only records a baseline, and frozen
        // bodies produce no steps.
        if (!TryComp(body, out NullspaceTrackerComponent? tracker)
            || !TryComp(body, out NullspacePlayerComponent? player)
            || player.Frozen)
            return;

        var pos = _transform.GetWorldPosition(body) * Cell;

        if (tracker.LastPosition is not { } last)
        {
            tracker.LastPosition = pos;
            return;
        }

        tracker.LastPosition = pos;

        var delta = pos - last;
        var distance = delta.Length();
        // A jump of more than one Cell in a tick, such as a spawn or relocation, is not counted as
        // walking.
        if (distance > Cell)
            return; // teleported, not walked

        var stride = player.Sprinting ? NullspaceParams.SprintStride : NullspaceParams.WalkStride;

        // Distance accumulates and a step fires each stride, keeping the remainder: with a stride
        // of 1.5 and 1.7 accumulated, one step fires and 0.2 carries over.
        tracker.StepDistance += distance;
        if (tracker.StepDistance < stride)
            return;

        tracker.StepDistance %= stride;

        // The per-second speed guards against a zero frameTime; at 0.4 or below the step is silent
        // and makes no noise.
        var speed = distance / MathF.Max(frameTime, 0.0001f);
        if (speed <= 0.4f)
            return; // too slow to make a sound

        StepSound(body, tracker, player.Sprinting);

        // Sprinting uses NoiseSprint, speeds over 1 use NoiseWalk and slower movement uses
        // NoiseCreep; Hear then decides whether the clown reacts.
        var noiseRadius = player.Sprinting ? NullspaceParams.NoiseSprint : speed > 1f ? NullspaceParams.NoiseWalk : NullspaceParams.NoiseCreep;
        Hear(instance, maze, pos, noiseRadius);
    }

    private void StepSound(EntityUid body, NullspaceTrackerComponent tracker, bool sprinting)
    {
        // everyone nearby but the walker
        var filter = Filter.Pvs(body, entityManager: EntityManager);
        // Everyone in PVS range hears the step except the walker's own session.
        if (_player.TryGetSessionById(tracker.User, out var own))
        {
            filter.RemovePlayer(own);
        }

        var sound = _audio.PlayEntity(
            sprinting ? NullspaceAudio.Run : NullspaceAudio.Step,
            filter,
            body,
            true,
            NullspaceAudio.Positional(
                sprinting ? 0.75f : 0.42f,
                _random.NextFloat(0.92f, 1.04f),
                1.5f,
                1f,
                30f,
                false));

        ApplyReverb(sound);
    }

    /// <summary> Silence checks and maze shifts. </summary>
    private void UpdateHorror(Entity<NullspaceInstanceComponent, NullspaceMapComponent, MapGridComponent> ent, NullspaceMaze maze)
    {
        // SilenceCheckAt limits silence checks to one per SilenceCheckInterval.
        var time = _timing.CurTime;

        if (time >= ent.Comp1.SilenceCheckAt)
        {
            ent.Comp1.SilenceCheckAt = time + SilenceCheckInterval;
            UpdateSilence(ent.Comp1, maze, time);
        }

        // Zero means unscheduled: the first shift comes 20 to 30 seconds after the first call, and
        // later ones every 12 to 25 seconds.
        if (ent.Comp1.NextShiftAt == TimeSpan.Zero)
        {
            ent.Comp1.NextShiftAt = time + TimeSpan.FromSeconds(_random.NextFloat(20f, 30f));
        }
        else if (time >= ent.Comp1.NextShiftAt)
        {
            ent.Comp1.NextShiftAt = time + TimeSpan.FromSeconds(_random.NextFloat(12f, 25f));
            ShiftChunk(ent, maze);
        }
    }

    /// <summary> Warns players out of the clown's sight that he could see them from where he will soon be. </summary>
    private void UpdateSilence(NullspaceInstanceComponent instance, NullspaceMaze maze, TimeSpan now)
    {
        // Warnings go out only while he walks or drifts.
        if (instance.Clown is not { } clown || TerminatingOrDeleted(clown)
            || !TryComp(clown, out NullspaceClownComponent? state)
            || state.State is not (NullspaceClownState.Walk or NullspaceClownState.Drift))
            return;

        var clownPos = _transform.GetWorldPosition(clown);
        var clownCell = CellOf(clownPos);

        // cells he can reach within the lead time, computed once
        var speed = ClownSpeed(state.State, 0f);
        // For example, a speed / Cell of 2 cells per second gives range ceil(2 * 2.5) = 5 cells.
        var range = Math.Max(1, (int) MathF.Ceiling(speed / Cell * SilenceLead));
        // Built lazily, at most once per call, and only if some player passes the range and sight
        // tests.
        List<Vector2i>? reachable = null;

        foreach (var player in instance.Players)
        {
            // Players on cooldown, frozen or deleted are skipped.
            if (!IsHuntable(player)
                || !TryComp(player, out NullspaceTrackerComponent? tracker)
                || now < tracker.SilenceAt)
                continue;

            var pos = _transform.GetWorldPosition(player);
            // The distance here is raw world units. A player the clown already sees needs no
            // warning.
            if ((pos - clownPos).Length() > SilenceRange || maze.LineClear(clownPos.X, clownPos.Y, pos.X, pos.Y))
                continue; // out of range or already in sight

            reachable ??= NullspacePathfinding.CellsAtDistance(maze, clownCell, 1, range);

            // The player is warned if any reachable cell has a clear line to them, and at most
            // once per call.
            foreach (var from in reachable)
            {
                if (!maze.LineClear(from.X + 0.5f, from.Y + 0.5f, pos.X, pos.Y))
                    continue;

                SendSilence(player, tracker);
                break;
            }
        }
    }

    private void SendSilence(EntityUid body, NullspaceTrackerComponent tracker)
    {
        // The cooldown starts even when the user has no session to receive the event.
        tracker.SilenceAt = _timing.CurTime + SilenceRepeat;

        if (_player.TryGetSessionById(tracker.User, out var session))
        {
            RaiseNetworkEvent(new NullspaceSilenceEvent(SilenceSeconds), session);
        }
    }

    /// <summary> Regenerates one random chunk that nobody stands in or can see. </summary>
    private void ShiftChunk(Entity<NullspaceInstanceComponent, NullspaceMapComponent, MapGridComponent> ent, NullspaceMaze maze)
    {
        // Only chunks that hold a body are excluded outright; their loaded neighbours may still
        // shift if no one can see into them.
        var instance = ent.Comp1;
        var occupied = new HashSet<Vector2i>(instance.Anchors);

        var candidates = instance.Chunks.Keys.Where(c => !occupied.Contains(c)).ToList();
        // Candidates are tried in random order, and only the first unseen one is reshaped.
        _random.Shuffle(candidates);

        foreach (var chunk in candidates)
        {
            if (ChunkSeen(instance, maze, chunk))
                continue;

            // The variant is bumped before LoadChunk so the maze gives the chunk new walls. The
            // old walls go to the unload queue, and because the chunk is loaded again when that
            // entry finishes, its tiles are kept.
            BumpVariant(ent.Comp2, maze, chunk);
            if (instance.Chunks.Remove(chunk, out var old))
            {
                instance.PendingUnloads.Enqueue(new NullspaceUnload(chunk, old.Entities));
            }

            LoadChunk(ent, maze, chunk, immediate: false);

            // Dirtied so the new variant reaches clients.
            Dirty(ent.Owner, ent.Comp2);
            return; // one per shift
        }
    }

    private bool ChunkSeen(NullspaceInstanceComponent instance, NullspaceMaze maze, Vector2i chunk)
    {
        // Tests every non-wall cell of the chunk plus a one-cell border that lies within
        // ShiftSightRange of a live player, looking for one clear line of sight.
        var origin = chunk * Chunk;
        foreach (var player in instance.Players)
        {
            if (TerminatingOrDeleted(player))
                continue;

            var pos = _transform.GetWorldPosition(player);
            // the chunk and a one-cell border around it
            for (var y = -1; y <= Chunk; y++)
            {
                for (var x = -1; x <= Chunk; x++)
                {
                    var cell = origin + new Vector2i(x, y);
                    var center = (Vector2) cell + new Vector2(0.5f, 0.5f);
                    if ((center - pos).Length() > ShiftSightRange || maze.IsWall(cell))
                        continue;

                    if (maze.LineClear(pos.X, pos.Y, center.X, center.Y))
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary> A new variant for the chunk so it regenerates differently. </summary>
    private void BumpVariant(NullspaceMapComponent map, NullspaceMaze maze, Vector2i chunk)
    {
        // A chunk never bumped reads 0, so its first bump gives variant 1. VariantVersion
        // increases on every bump, and the maze is marked as already carrying it.
        var variant = map.ChunkVariants.GetValueOrDefault(chunk) + 1;
        map.ChunkVariants[chunk] = variant;
        map.VariantVersion++;

        maze.SetVariant(chunk, variant);
        maze.AppliedVariantVersion = map.VariantVersion;
    }

    // ------------------------------------------------------------------ fixtures

    /// <summary> Lights close to the clown and near a player may go out for good. </summary>
    private void UpdateLights(Entity<NullspaceInstanceComponent, NullspaceMapComponent> ent, NullspaceMaze maze, float darkness)
    {
        // Without a live clown, no light is disturbed or killed.
        if (ent.Comp1.Clown is not { } clown || TerminatingOrDeleted(clown))
            return;

        var clownPos = _transform.GetWorldPosition(clown) * Cell;

        // lights he has moved away from may be disturbed again
        var disturbed = ent.Comp1.DisturbedLights;
        // Lights farther than LightCalmRange from him are forgotten, so a later approach can roll
        // for them again.
        _calmed.Clear();
        foreach (var cell in disturbed)
        {
            if ((CellCenter(cell) - clownPos).Length() > NullspaceParams.LightCalmRange)
                _calmed.Add(cell);
        }

        foreach (var cell in _calmed)
        {
            disturbed.Remove(cell);
        }

        var origin = CellOf(clownPos / Cell);
        // ceil(1.28) is 2, so the 5x5 block of cells around the clown is examined.
        var radius = (int) MathF.Ceiling(1.28f);

        for (var dy = -radius; dy <= radius; dy++)
        {
            for (var dx = -radius; dx <= radius; dx++)
            {
                var cell = origin + new Vector2i(dx, dy);

                // Cells without a fixture at this darkness, with a Dead fixture, or already in
                // DeadLights are skipped.
                if (maze.Fixture(cell.X, cell.Y, darkness) is not { } kind || kind == NullspaceFixtureKind.Dead || ent.Comp2.DeadLights.Contains(cell))
                    continue;

                var center = CellCenter(cell);

                // only near a player
                if (!NearAnyPlayer(ent.Comp1, center))
                    continue;

                if ((center - clownPos).Length() < NullspaceParams.LightKillRange)
                {
                    // Add succeeds only on a light's first disturbance since it was last calmed,
                    // so each approach gets one LightKillChance roll. A killed light stays in
                    // DeadLights.
                    if (disturbed.Add(cell) && _random.Prob(NullspaceParams.LightKillChance))
                    {
                        ent.Comp2.DeadLights.Add(cell);
                        Dirty(ent.Owner, ent.Comp2);

                        // The pop is played to PVS at the light's position.
                        var pop = _audio.PlayPvs(NullspaceAudio.LightOff,
                            SharedNullspaceSystem.ToCoordinates(ent.Owner, center),
                            NullspaceAudio.Positional(0.9f, 1f, 1.5f, 1f, 40f, false));
                        Unoccluded(pop);
                        ApplyReverb(pop);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Distances are Cell-scaled, and frozen players count as long as their body is not deleted.
    /// </summary>
    private bool NearAnyPlayer(NullspaceInstanceComponent instance, Vector2 meters)
    {
        foreach (var body in instance.Players)
        {
            if (TerminatingOrDeleted(body))
                continue;

            if ((_transform.GetWorldPosition(body) * Cell - meters).Length() <= NullspaceParams.LightActiveRange)
                return true;
        }

        return false;
    }
}
