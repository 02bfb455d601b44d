using System.Numerics;
using Content.Host;
using Content.Server.NPC.HTN;
using Content.Shared.Mind;
using Content.Shared.Mind.Components;
using Content.Velrivo.Server.Nullspace;
using Content.Velrivo.Shared.Nullspace;
using Robust.Server.GameStates;
using Robust.Server.Player;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Network;
using Robust.Shared.Player;

namespace Content.Tests;

/// <summary>The nullspace admin command and the instance it sends players into (005 with 011's shared half).</summary>
public sealed class NullspaceTests : IDisposable
{
    private readonly ServerHost _server = ServerHost.Boot([]);

    public void Dispose() => _server.Shutdown();

    private EntityManager Ents => _server.Entities;
    private IPlayerManager Players => _server.Dependencies.Resolve<IPlayerManager>();

    private void Ticks(int count)
    {
        for (var i = 0; i < count; i++)
            _server.Tick();
    }

    /// <summary>A player in game with a body that holds their mind (without one when <paramref name="mind"/> is false).</summary>
    private (ICommonSession Session, EntityUid Mob) Join(string name, bool mind = true)
    {
        var session = Players.Connect(new NetUserId(Guid.NewGuid()), name);
        Players.JoinGame(session);
        var mob = Ents.SpawnEntity(null, new MapCoordinates(Vector2.Zero, _server.DefaultMap));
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
        _server.Console.ExecuteCommand(command);
        return _server.Console.Output[^1].Text;
    }

    private List<EntityUid> All<T>() where T : IComponent
    {
        var list = new List<EntityUid>();
        var query = Ents.EntityQueryEnumerator<T>();
        while (query.MoveNext(out var uid, out _))
            list.Add(uid);
        return list;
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
}
