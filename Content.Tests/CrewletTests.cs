using System.Numerics;
using Content.Host;
using Content.Omu.Server.Crewlet;
using Content.Omu.Shared.Crewlet;
using Content.Server.Chat.Managers;
using Content.Shared.Damage;
using Content.Shared.Damage.Systems;
using Content.Shared.Interaction;
using Content.Shared.Mind;
using Content.Shared.Mind.Components;
using Content.Velrivo.Maths.FixedPoint;
using Robust.Server.Player;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Network;

namespace Content.Tests;

/// <summary>Crewlets (006 Crewlet): creation, gestation and reputation in a booted server.</summary>
public sealed class CrewletTests : IDisposable
{
    private readonly ServerHost _server = ServerHost.Boot([]);

    public void Dispose() => _server.Shutdown();

    private EntityManager Ents => _server.Entities;

    private T Sys<T>() where T : IEntitySystem => _server.Systems.GetEntitySystem<T>();

    private EntityUid Spawn(string? proto = null, float x = 0f, float y = 0f)
        => Ents.SpawnEntity(proto, new MapCoordinates(new Vector2(x, y), _server.DefaultMap));

    private void Tick(int ticks)
    {
        for (var i = 0; i < ticks; i++)
            _server.Tick();
    }

    /// <summary>A human played by a connected player, with a mind.</summary>
    private EntityUid Player(string name = "player", float x = 0f)
    {
        var mob = Spawn("MobHuman", x);
        var players = (PlayerManager) _server.Dependencies.Resolve<IPlayerManager>();
        var session = players.Connect(new NetUserId(Guid.NewGuid()), name);
        players.JoinGame(session);
        players.SetAttachedEntity(session, mob);
        var mind = Ents.Spawn(null);
        Ents.AddComponent<MindComponent>(mind).UserId = session.UserId;
        Ents.GetComponent<MindComponent>(mind).OwnedEntity = mob;
        Ents.EnsureComponent<MindContainerComponent>(mob).Mind = mind;
        return mob;
    }

    private EntityUid? CrewletOf(EntityUid owner)
        => Ents.TryGetComponent(owner, out CrewletOwnerComponent? links) ? links.Crewlets.FirstOrDefault() : null;

    [Fact]
    public void SeededHostHatchesACrewletOwnedByTheSeederWhoseOpinionMoves()
    {
        var host = Player("host");
        var seeder = Player("seeder", 1f);
        Sys<CrewletGestationSystem>().Seed(host, seeder);

        Tick(30 * 8);

        Assert.False(Ents.HasComponent<ActiveCrewletGestationComponent>(host));
        Assert.Contains(((ChatManager) _server.Dependencies.Resolve<IChatManager>()).Private, p => p.Message == "crewlet-omen-warning");
        var crewlet = CrewletOf(seeder) ?? throw new Xunit.Sdk.XunitException("no crewlet hatched");
        var comp = Ents.GetComponent<CrewletComponent>(crewlet);
        Assert.Equal(seeder, comp.CrewletOwner);
        Assert.Equal(host, comp.Template);

        // A hug through a bare-hand click raises its opinion; a punch lowers it.
        Sys<SharedInteractionSystem>().UserInteraction(seeder, Ents.GetComponent<TransformComponent>(crewlet).Coordinates, crewlet);
        var hugged = Sys<CrewletReputationSystem>().GetOpinion(crewlet, seeder);
        Assert.True(hugged > 0f);

        var punch = new DamageSpecifier { DamageDict = { ["Blunt"] = FixedPoint2.New(10) } };
        Sys<DamageableSystem>().TryChangeDamage(crewlet, punch, origin: seeder);
        Assert.True(Sys<CrewletReputationSystem>().GetOpinion(crewlet, seeder) < hugged);
    }

    [Fact]
    public void CanCreateRefusesWhatCannotBeCopied()
    {
        var crewlets = Sys<CrewletSystem>();
        var player = Player();
        Assert.True(crewlets.CanCreate(player));

        Assert.False(crewlets.CanCreate(Spawn()));                 // not a humanoid or a borg
        Assert.False(crewlets.CanCreate(Spawn("MobHuman")));       // no player's mind
        var copy = Player("copy");
        Ents.AddComponent<CrewletComponent>(copy);
        Assert.False(crewlets.CanCreate(copy));                    // already a crewlet
    }
}
