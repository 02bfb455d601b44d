using System.Numerics;
using Content.Host;
using Content.Server.NPC.Components;
using Content.Server.NPC.HTN;
using Content.Server.NPC.HTN.PrimitiveTasks.Operators;
using Content.Shared.Examine;
using Content.Shared.Mind;
using Content.Shared.Mind.Components;
using Content.Shared.Movement.Components;
using Content.Shared.Movement.Systems;
using Content.Velrivo.Server.NPC.HTN.PrimitiveTasks.Operators;
using Content.Velrivo.Server.Nullspace;
using Content.Velrivo.Server.Nullspace.HTN;
using Content.Velrivo.Shared.Nullspace;
using Robust.Server.GameStates;
using Robust.Server.Player;
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Network;
using Robust.Shared.Physics.Components;
using Robust.Shared.Player;
using Robust.Shared.Random;

namespace Content.Tests;

/// <summary>The nullspace admin command and the instance it sends players into (005 with 011's shared half).</summary>
public sealed class NullspaceTests : ServerTest
{
    private PlayerManager Players => (PlayerManager) Server.Dependencies.Resolve<IPlayerManager>();
    private SharedTransformSystem Xforms => Ents.System<SharedTransformSystem>();
    private List<(SoundSpecifier Sound, EntityUid Source)> Played => Ents.System<SharedAudioSystem>().Played;

    /// <summary>A player in game with a body that holds their mind (without one when <paramref name="mind"/> is false).</summary>
    private (ICommonSession Session, EntityUid Mob) Join(string name, bool mind = true)
    {
        var session = Players.Connect(new NetUserId(Guid.NewGuid()), name);
        Players.JoinGame(session);
        var mob = Ents.SpawnEntity(null, new MapCoordinates(Vector2.Zero, Server.DefaultMap));
        if (mind)
        {
            var mindId = Ents.Spawn(null);
            var comp = Ents.AddComponent<MindComponent>(mindId);
            comp.UserId = session.UserId;
            comp.OwnedEntity = mob;
            Ents.AddComponent<MindContainerComponent>(mob).Mind = mindId;
        }

        Players.SetAttachedEntity(session, mob);
        return (session, mob);
    }

    private string Run(string command)
    {
        Server.Console.ExecuteCommand(command);
        return Server.Console.Output[^1].Text;
    }

    private List<EntityUid> All<T>() where T : IComponent
    {
        var list = new List<EntityUid>();
        var query = Ents.EntityQueryEnumerator<T>();
        while (query.MoveNext(out var uid, out _))
            list.Add(uid);
        return list;
    }

    /// <summary>Sends the player in by the command; the map, its instance and maze.</summary>
    private (EntityUid Body, EntityUid Map, NullspaceInstanceComponent Instance, NullspaceMaze Maze) Enter(ICommonSession session, string delay)
    {
        Run($"nullspace {session.Name} {delay}");
        var body = session.AttachedEntity!.Value;
        var map = Ents.GetComponent<TransformComponent>(body).MapUid!.Value;
        var maze = Ents.System<NullspaceSystem>().GetMaze(Ents.GetComponent<NullspaceMapComponent>(map));
        return (body, map, Ents.GetComponent<NullspaceInstanceComponent>(map), maze);
    }

    /// <summary>The client says it is ready; the clown comes and is held where tests put him (his plan disabled).</summary>
    private EntityUid StillClown(ICommonSession session, NullspaceInstanceComponent instance)
    {
        Ents.EventBus.RaiseNetworkEventFromSession(new NullspaceStartEvent(), session);
        Ticks(2);
        var clown = instance.Clown!.Value;
        Ents.System<HTNSystem>().SetHTNEnabled((clown, Ents.GetComponent<HTNComponent>(clown)), false);
        return clown;
    }

    private void Look(ICommonSession session, float yaw, float pitch)
        => Ents.EventBus.RaiseNetworkEventFromSession(new NullspaceLookEvent(yaw, pitch), session);

    private static float Yaw(Vector2i dir) => MathF.Atan2(-dir.X, dir.Y);

    private void Place(EntityUid uid, EntityUid map, Vector2i cell)
        => Xforms.SetCoordinates(uid, new EntityCoordinates(map, (Vector2) cell + new Vector2(0.5f)));

    private Vector2i CellOf(EntityUid uid) => SharedNullspaceSystem.CellOf(Xforms.GetWorldPosition(uid));

    private static IEnumerable<Vector2i> Cells(Vector2i center, int radius)
        => Enumerable.Range(-radius, 2 * radius + 1).SelectMany(y => Enumerable.Range(-radius, 2 * radius + 1).Select(x => center + new Vector2i(x, y)));

    /// <summary>
    /// An open cell near <paramref name="near"/> with a wall behind it and open cells <paramref name="length"/> ahead,
    /// <paramref name="walled"/> on both sides all the way.
    /// </summary>
    private static (Vector2i Cell, Vector2i Dir) Corridor(NullspaceMaze maze, Vector2i near, int length, bool walled = false)
    {
        foreach (var cell in Cells(near, 13))
        {
            foreach (var dir in NullspaceMaze.Directions)
            {
                var side = new Vector2i(dir.Y, -dir.X);
                if (maze.IsWall(cell - dir) && Enumerable.Range(0, length + 1).All(i => !maze.IsWall(cell + dir * i)
                    && (!walled || maze.IsWall(cell + dir * i + side) && maze.IsWall(cell + dir * i - side))))
                    return (cell, dir);
            }
        }

        throw new InvalidOperationException("no straight corridor near the entry");
    }

    [Fact]
    public void CommandSendsAPlayerAndNamesEachRefusal()
    {
        var (alice, mob) = Join("alice");
        Join("dave", mind: false);
        Players.Connect(new NetUserId(Guid.NewGuid()), "carol");

        Assert.Equal("cmd-nullspace-sent (player: alice)", Run("nullspace alice 5"));
        var body = alice.AttachedEntity!.Value;
        Assert.NotEqual(mob, body);
        Assert.True(Ents.HasComponent<NullspacePlayerComponent>(body));
        var map = Ents.GetComponent<TransformComponent>(body).MapUid!.Value;
        Assert.Equal(5f, Ents.GetComponent<NullspaceInstanceComponent>(map).ClownSpawnAt);
        Assert.Equal(body, Ents.GetComponent<MindComponent>(Ents.GetComponent<MindContainerComponent>(mob).Mind!.Value).VisitingEntity);

        Assert.Equal("shell-wrong-arguments-number", Run("nullspace alice 1 2"));
        Assert.Equal("shell-cannot-run-command-from-server", Run("nullspace"));
        Assert.Equal("cmd-nullspace-no-player (player: bob)", Run("nullspace bob"));
        Assert.Equal("cmd-nullspace-bad-delay (delay: -1)", Run("nullspace alice -1"));
        Assert.Equal("cmd-nullspace-already", Run("nullspace alice"));
        Assert.Equal("cmd-nullspace-not-in-game", Run("nullspace carol"));
        Assert.Equal("cmd-nullspace-no-mind", Run("nullspace dave"));
    }

    [Fact]
    public void InstanceStreamsChunksHuntsCatchesAndEnds()
    {
        var (alice, mob) = Join("alice");
        Run("nullspace alice 0");
        var body = alice.AttachedEntity!.Value;
        var map = Ents.GetComponent<TransformComponent>(body).MapUid!.Value;
        var instance = Ents.GetComponent<NullspaceInstanceComponent>(map);
        var grid = Ents.GetComponent<MapGridComponent>(map);

        // The 3x3 chunks around the entry are laid at once, walls and all.
        Assert.Equal(9, instance.Chunks.Count);
        Assert.Equal(9 * 16 * 16, grid.Tiles.Count);
        var walls = All<OccluderComponent>().Count;
        Assert.True(walls > 100);

        // Walking four chunks east loads the chunks there (walls a tick budget at a time) and drops the far ones.
        var xforms = Ents.System<SharedTransformSystem>();
        var maze = Ents.System<NullspaceSystem>().GetMaze(Ents.GetComponent<NullspaceMapComponent>(map));
        var open = maze.NearestOpen(4 * 16 + 8, 8)!.Value;
        var far = new Vector2(open.X + 0.5f, open.Y + 0.5f);
        xforms.SetCoordinates(body, new EntityCoordinates(map, far));
        Ticks(40);
        Assert.Contains(new Vector2i(4, 0), instance.Chunks.Keys);
        Assert.DoesNotContain(new Vector2i(-1, -1), instance.Chunks.Keys);
        Assert.Empty(instance.PendingSpawns);
        Assert.False(grid.Tiles.ContainsKey(new Vector2i(-10, -10)));

        // Nothing hunts before the client says it is ready; then the clown comes for the only player.
        Ticks(5);
        Assert.Null(instance.Clown);
        Ents.EventBus.RaiseNetworkEventFromSession(new NullspaceStartEvent(), alice);
        Ticks(2);
        var clown = instance.Clown!.Value;
        var htn = Ents.GetComponent<HTNComponent>(clown);
        Assert.True(htn.Blackboard.TryGetValue<EntityUid>("HuntTarget", out var hunted, Ents));
        Assert.Equal(body, hunted);
        Assert.Contains(clown, Ents.System<PvsOverrideSystem>().SessionOverrides[alice]);
        Assert.Equal(1.8f / 2.5f, Ents.GetComponent<MovementSpeedModifierComponent>(clown).BaseWalkSpeed, 4);

        // Put beside the player, the clown's plan chases, reaches and catches them.
        var at = xforms.GetWorldPosition(body);
        var cell = new Vector2(MathF.Floor(at.X) + 0.5f, MathF.Floor(at.Y) + 0.5f);
        xforms.SetCoordinates(clown, new EntityCoordinates(map, cell + new Vector2(0.3f, 0f)));
        Ticks(15);
        Assert.True(Ents.GetComponent<NullspacePlayerComponent>(body).Frozen);
        Assert.Equal(NullspaceClownState.Caught, Ents.GetComponent<NullspaceClownComponent>(clown).State);
        Assert.False(htn.Enabled);

        // Caught players leave after four seconds, back in their own body; the empty instance deletes its map.
        Ticks(4 * 30 + 5);
        Assert.Equal(mob, alice.AttachedEntity);
        Assert.False(Ents.EntityExists(body));
        Assert.False(Ents.EntityExists(map));
    }

    [Fact]
    public void LookAndReadyEventsAndFootstepsTheClownHears()
    {
        var (alice, _) = Join("alice");
        var (body, map, instance, maze) = Enter(alice, "0");
        var clown = StillClown(alice, instance);

        // Only the first ready client starts the clock.
        var nmap = Ents.GetComponent<NullspaceMapComponent>(map);
        var started = nmap.StartTime;
        Ticks(1);
        Ents.EventBus.RaiseNetworkEventFromSession(new NullspaceStartEvent(), alice);
        Assert.Equal(started, nmap.StartTime);

        // The look turns the body half a turn from the yaw and clamps the pitch; a non-finite look is dropped.
        var (start, dir) = Corridor(maze, CellOf(body), 5);
        Look(alice, Yaw(dir), 2f);
        var player = Ents.GetComponent<NullspacePlayerComponent>(body);
        Assert.Equal((Yaw(dir), 1.45f), ((float) player.Yaw.Theta, player.Pitch));
        Assert.Equal(Yaw(dir) + Math.PI, Ents.GetComponent<TransformComponent>(body).LocalRotation.Theta, 4);
        Look(alice, float.NaN, 0f);
        Assert.Equal((Yaw(dir), 1.45f), ((float) player.Yaw.Theta, player.Pitch));

        // Walking steps sound for the others but are too soft for the clown five cells up the corridor;
        // sprinting steps send him searching where they were heard.
        Place(body, map, start);
        Place(clown, map, start + dir * 5);
        Ticks(1); // the smoothed facing catches up with the look, so the walk runs straight and clear of the walls
        var mover = Ents.GetComponent<InputMoverComponent>(body);
        mover.HeldMoveButtons = MoveButtons.Up;
        Ticks(30);
        var board = Ents.GetComponent<HTNComponent>(clown).Blackboard;
        Assert.Contains((NullspaceAudio.Step, body), Played);
        Assert.False(board.ContainsKey("SearchCoordinates"));

        mover.HeldMoveButtons = MoveButtons.Up | MoveButtons.Walk;
        Ticks(30);
        Assert.Contains((NullspaceAudio.Run, body), Played);
        Assert.True(board.TryGetValue<EntityCoordinates>("SearchCoordinates", out var search, Ents));
        Assert.Contains(SharedNullspaceSystem.CellOf(search.Position), Enumerable.Range(0, 4).Select(i => start + dir * i));
        Assert.InRange(board.GetValue<TimeSpan>("SearchUntil") - Server.Timing.CurTime, TimeSpan.FromSeconds(11), TimeSpan.FromSeconds(12));
        Assert.True(board.GetValue<bool>("SearchFresh"));

        // Backing into the wall behind the corridor stops her at it.
        Place(body, map, start);
        mover.HeldMoveButtons = MoveButtons.Down;
        Ticks(90);
        Assert.Equal(start, CellOf(body));
    }

    [Fact]
    public void LookingOffTheCorridorsLineShePressesOnAlongIt()
    {
        Server.Dependencies.Resolve<IRobustRandom>().SetSeed(24);
        var (alice, _) = Join("alice");
        var (body, map, _, maze) = Enter(alice, "600");
        Ents.EventBus.RaiseNetworkEventFromSession(new NullspaceStartEvent(), alice);
        var (start, dir) = Corridor(maze, CellOf(body), 3, walled: true);
        Place(body, map, start);
        Look(alice, Yaw(dir) + 0.15f, 0f);
        Ticks(1);

        // Sprinting (Walk held) for a second and a half: she slides along the side wall, never into it.
        Ents.GetComponent<InputMoverComponent>(body).HeldMoveButtons = MoveButtons.Up | MoveButtons.Walk;
        for (var i = 0; i < 45; i++)
        {
            Ticks(1);
            Assert.False(maze.IsWall(CellOf(body)));
        }

        Assert.True(Vector2.Dot(Xforms.GetWorldPosition(body) - ((Vector2) start + new Vector2(0.5f)), dir) >= 2f);
    }

    [Fact]
    public void TheClownFollowsTheCorridorsToAFarPlayerAndCatchesHer()
    {
        Server.Dependencies.Resolve<IRobustRandom>().SetSeed(24);
        var (alice, mob) = Join("alice");
        var (body, _, instance, maze) = Enter(alice, "0");
        Ents.EventBus.RaiseNetworkEventFromSession(new NullspaceStartEvent(), alice);
        Ticks(2);
        var clown = instance.Clown!.Value;
        var route = NullspacePathfinding.FindPath(maze, CellOf(clown), CellOf(body), 5000)!.Count - 1;
        Assert.True(route >= 20);

        // His walk of 0.72 cells a second takes route / 0.72 seconds; with a quarter more for his plan's
        // restarts, and the four seconds a catch holds her, she is back in her own body.
        var ticks = (int) ((route / 0.72f * 1.25f + 4f) * 30);
        for (var i = 0; i < ticks && alice.AttachedEntity != mob; i++)
        {
            Assert.False(maze.IsWall(CellOf(clown)));
            Ticks(1);
        }

        Assert.Equal(mob, alice.AttachedEntity);
    }

    [Fact]
    public void SilenceWarnsAPlayerTheClownWouldSoonSee()
    {
        var (alice, _) = Join("alice");
        var (body, map, instance, maze) = Enter(alice, "0");
        var clown = StillClown(alice, instance);
        var at = CellOf(body);
        bool Clear(Vector2i a, Vector2i b) => maze.LineClear(a.X + 0.5f, a.Y + 0.5f, b.X + 0.5f, b.Y + 0.5f);
        var open = Cells(at, 6).Where(c => c != at && !maze.IsWall(c)).ToList();
        int Warnings() => Players.Sent(alice).OfType<NullspaceSilenceEvent>().Count(e => e.Seconds == 3f);

        // In his sight already: no warning.
        Place(clown, map, open.First(c => Clear(c, at)));
        Ticks(30);
        Assert.Equal(0, Warnings());

        // Out of his sight, but a step or two from seeing her: a warning, then none for a second and a half.
        Place(clown, map, open.First(c => !Clear(c, at) && NullspacePathfinding.CellsAtDistance(maze, c, 1, 2).Any(r => Clear(r, at))));
        Ticks(10);
        Assert.Equal(1, Warnings());
        Ticks(30);
        Assert.Equal(1, Warnings());
        Ticks(30);
        Assert.Equal(2, Warnings());

        // His plan asks for one itself.
        var ev = new HTNRaisedEvent(clown, body, new NullspaceSilenceRequest());
        Ents.RaiseLocalEvent(clown, ref ev);
        Assert.Equal(3, Warnings());
    }

    [Fact]
    public void UnseenChunksShiftAndLightsDieNearTheClown()
    {
        var (alice, _) = Join("alice");
        var (body, map, instance, maze) = Enter(alice, "0");
        var clown = StillClown(alice, instance);
        var nmap = Ents.GetComponent<NullspaceMapComponent>(map);

        // Each time a shift is due, one loaded chunk that she neither stands in nor sees into gets a new layout. She
        // stands in her chunk where she sees into the most others.
        bool Seen(Vector2 pos, Vector2i chunk) => Enumerable.Range(-1, 18)
            .SelectMany(y => Enumerable.Range(-1, 18).Select(x => chunk * 16 + new Vector2i(x, y)))
            .Any(c => !maze.IsWall(c) && Vector2.Distance((Vector2) c + new Vector2(0.5f), pos) <= 14f
                && maze.LineClear(pos.X, pos.Y, c.X + 0.5f, c.Y + 0.5f));
        var home = SharedNullspaceSystem.CellOf(Xforms.GetWorldPosition(body) / 16f);
        var lookout = Cells(home * 16 + new Vector2i(7, 7), 7).Where(c => !maze.IsWall(c))
            .MaxBy(c => instance.Chunks.Keys.Count(k => k != home && Seen((Vector2) c + new Vector2(0.5f), k)));
        Place(body, map, lookout);
        Ticks(1);
        var pos = Xforms.GetWorldPosition(body);
        for (var i = 0; i < 30; i++)
        {
            var unseen = instance.Chunks.Keys.Where(c => !Seen(pos, c)).ToList();
            var before = new Dictionary<Vector2i, int>(nmap.ChunkVariants);
            instance.NextShiftAt = Server.Timing.CurTime;
            Ticks(1);
            var (shifted, variant) = Assert.Single(nmap.ChunkVariants, kv => before.GetValueOrDefault(kv.Key) != kv.Value);
            Assert.Equal((before.GetValueOrDefault(shifted) + 1, variant), (variant, maze.Variant(shifted)));
            Assert.Contains(shifted, unseen);
            Assert.Contains(instance.PendingSpawns, s => s.Chunk == shifted);
        }

        // Lights he comes onto near her die about half the time, each rolled once while he stays.
        var earlier = nmap.DeadLights.ToList();
        var lights = Cells(CellOf(body), 12)
            .Where(c => Vector2.Distance(c, CellOf(body)) <= 12f && !earlier.Contains(c)
                && maze.Fixture(c.X, c.Y, 0f) is NullspaceFixtureKind.On or NullspaceFixtureKind.Flicker)
            .ToList();
        Vector2i? spared = null;
        var visited = new List<Vector2i>();
        foreach (var light in lights.TakeWhile(_ => spared == null || nmap.DeadLights.Count == earlier.Count))
        {
            visited.Add(light);
            Place(clown, map, light);
            Ticks(1);
            if (spared == null && !nmap.DeadLights.Contains(light))
            {
                spared = light;
                Ticks(30);
                Assert.DoesNotContain(light, nmap.DeadLights);
            }
        }

        Assert.NotNull(spared);
        var died = nmap.DeadLights.Except(earlier).ToList();
        Assert.NotEmpty(died);
        Assert.All(died, dead => Assert.Contains(dead, visited));
        Assert.Contains((NullspaceAudio.LightOff, map), Played);
    }

    [Fact]
    public void AFarOrStuckClownIsMovedBackOntoThePlayersTrail()
    {
        var (alice, _) = Join("alice");
        var (body, map, instance, maze) = Enter(alice, "0");
        var clown = StillClown(alice, instance);
        var htn = Ents.GetComponent<HTNComponent>(clown);
        var nullspace = Ents.System<NullspaceSystem>();
        var at = CellOf(body);
        int Walk() => NullspacePathfinding.FindPath(maze, at, CellOf(clown), 5000)!.Count - 1;

        // Three chunks off he is left alone while charging, else brought back 12 to 24 walk cells from her with a fresh plan.
        nullspace.SetClownState(clown, NullspaceClownState.Charge, TimeSpan.Zero);
        var far = at + new Vector2i(48, 0);
        Place(clown, map, far);
        Ticks(1);
        Assert.Equal(far, CellOf(clown));
        nullspace.SetClownState(clown, NullspaceClownState.Walk, TimeSpan.Zero);
        Ticks(1);
        Assert.InRange(Walk(), 12, 24);
        Assert.True(htn.Enabled);

        // Barely moving between the eight-second checks counts as stuck, unless he is still idling after his spawn.
        Ents.System<HTNSystem>().SetHTNEnabled((clown, htn), false);
        var near = NullspacePathfinding.CellsAtDistance(maze, at, 3, 3)[0];
        Place(clown, map, near);
        Ticks(2 * 8 * 30 + 2);
        Assert.Equal(near, CellOf(clown));
        htn.Blackboard.Remove<float>("SpawnIdle");
        Ticks(8 * 30 + 1);
        Assert.InRange(Walk(), 12, 24);
        Assert.True(htn.Enabled);
    }

    [Fact]
    public void HtnOperatorsRunAsAPlan()
    {
        var (alice, _) = Join("alice");
        var (body, map, _, maze) = Enter(alice, "600");
        var (start, dir) = Corridor(maze, CellOf(body), 6);
        Place(body, map, start);
        Look(alice, Yaw(dir), 0f);

        // A plan of every operator for a clown-like watcher; with no vision radius it never sees whom it chases.
        var watcher = Ents.SpawnEntity(null, new EntityCoordinates(map, (Vector2) start + new Vector2(0.5f)));
        Ents.AddComponent<NullspaceClownComponent>(watcher);
        Ents.AddComponent<MovementSpeedModifierComponent>(watcher);
        Ents.AddComponent<PhysicsComponent>(watcher);
        var htn = new HTNComponent
        {
            Values = { ["MeleeRange"] = 1f },
            Tasks =
            [
                new NullspaceClownStateOperator { State = NullspaceClownState.Charge },
                new SetRandomTimeOperator { TargetKey = "NextPeek", MinSeconds = 30, MaxSeconds = 50 },
                new PickNearOperator { TargetKey = "Wander", OriginEntityKey = "HuntTarget", ExactKey = "Exact" },
                new PlaySoundEffectOperator { Sound = NullspaceAudio.HonkDistorted, Effect = "NullspaceCorridor" },
                new NullspaceClownStateOperator { State = NullspaceClownState.Opposite, TargetKey = "HuntTarget" },
                new PeekAtTargetOperator { TargetKey = "HuntTarget" },
                new ChaseTargetOperator { TargetKey = "HuntTarget", LostCoordinatesKey = "Search", LostUntilKey = "SearchUntil", LostFreshKey = "SearchFresh" },
            ],
        };
        var board = htn.Blackboard;
        board.SetValue("HuntTarget", body);
        board.SetValue("Exact", true);
        board.SetValue("SpawnTime", Server.Timing.CurTime - TimeSpan.FromMinutes(20));
        Ents.AddComponent(watcher, htn);
        var speed = Ents.GetComponent<MovementSpeedModifierComponent>(watcher);
        var state = Ents.GetComponent<NullspaceClownComponent>(watcher);

        // Planning puts the nearest open tile to her on the board and clears the one-shot flag; the charge speed
        // has ramped to its cap twenty minutes after the spawn.
        Ticks(1);
        Assert.Equal(new EntityCoordinates(map, (Vector2) start + new Vector2(0.5f)), board.GetValue<EntityCoordinates>("Wander"));
        Assert.False(board.GetValue<bool>("Exact"));
        Assert.Equal((NullspaceClownState.Charge, 4.6f / 2.5f), (state.State, speed.BaseWalkSpeed));
        Ticks(1);
        Assert.InRange(board.GetValue<TimeSpan>("NextPeek") - Server.Timing.CurTime, TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(50));

        // The honk, then the opposite state at walking speed with the stinger to her; then it peeks from five to
        // nine cells up the corridor she faces, looking at her, for as long as she looks back.
        Ticks(8);
        Assert.Contains((NullspaceAudio.HonkDistorted, watcher), Played);
        Assert.Equal((NullspaceClownState.Opposite, body, 1.8f / 2.5f), (state.State, state.Target, speed.BaseWalkSpeed));
        Assert.Single(Played, p => p == (NullspaceAudio.Stinger, body));
        var peek = CellOf(watcher);
        Assert.Contains(peek, Enumerable.Range(5, 5).Select(i => start + dir * i));
        var facing = Xforms.GetWorldRotation(watcher).ToWorldVec();
        Assert.Equal(-(Vector2) dir, new Vector2(MathF.Round(facing.X, 3), MathF.Round(facing.Y, 3)));

        // She turns away to the wall: it vanishes out of her sight; replanned, it finds nowhere to peek from (and no
        // stinger within thirty seconds), chases, and losing her records where to search and stops steering.
        Look(alice, Yaw(dir) + MathF.PI, 0f);
        Ticks(1);
        var gone = Vector2.Distance(Xforms.GetWorldPosition(watcher), Xforms.GetWorldPosition(body));
        Assert.InRange(gone, 7f, 15f);
        Assert.False(Ents.System<ExamineSystemShared>().InRangeUnOccluded(body, watcher, 20f));
        var steered = false;
        for (var i = 0; i < 120 && !board.ContainsKey("SearchFresh"); i++)
        {
            Ticks(1);
            steered |= Ents.TryGetComponent<NPCSteeringComponent>(watcher, out var steering) && steering.Range == 1f;
        }

        Assert.True(steered);
        Assert.Equal(Xforms.GetWorldPosition(body), Xforms.ToMapCoordinates(board.GetValue<EntityCoordinates>("Search")).Position);
        Assert.InRange(board.GetValue<TimeSpan>("SearchUntil") - Server.Timing.CurTime, TimeSpan.FromSeconds(11.9), TimeSpan.FromSeconds(12));
        Assert.False(Ents.HasComponent<NPCSteeringComponent>(watcher));
        Assert.Single(Played, p => p == (NullspaceAudio.Stinger, body));
        Assert.Equal(2, Played.Count(p => p == (NullspaceAudio.HonkDistorted, watcher)));
    }
}
