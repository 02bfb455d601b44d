/*
 * Tests round and station behaviour on a booted test server: round intros and coworker visibility
 * after spawning, a department drop pod rule, an implant that swaps components, pending-zombie
 * symptoms, and the floor-crawl system binding. Station lays a four-tile grid on the default map
 * and creates a named station entity that owns it; tests that need a location or spawn point build
 * on it. Each test raises the engine events the real game would raise, then reads back what the
 * host recorded: messages sent to sessions, PVS overrides, radio messages, popups and played
 * sounds.
 */
using System.Numerics;
using Content.Host;
using Content.Server.GameTicking;
using Content.Server.Radio.EntitySystems;
using Content.Server.Spawners.Components;
using Content.Shared.GameTicking;
using Content.Shared.Implants;
using Content.Shared.Mind;
using Content.Shared.Mind.Components;
using Content.Shared.Popups;
using Content.Shared.Preferences;
using Content.Shared.Roles;
using Content.Shared.Station.Components;
using Content.Shared.Zombies;
using Content.Velrivo.Server.FloorGoblin;
using Content.Velrivo.Shared.DropPod;
using Content.Velrivo.Shared.FloorGoblin;
using Content.Velrivo.Shared.RoundIntro;
using Robust.Server.GameStates;
using Robust.Server.Player;
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Network;
using Robust.Shared.Player;

namespace Content.Tests;

/// <summary>The round and station jobs of 005: round intros, the department drop pod.</summary>
public sealed class StationTests : ServerTest
{
    private PlayerManager Players => (PlayerManager) Server.Dependencies.Resolve<IPlayerManager>();

    private EntityUid Station(out EntityUid grid)
    {
        // The default map entity doubles as the grid. Tiles x 0 to 3 on row 0 are filled, so a
        // point at x 2.5 lies on tile 2.
        grid = Ents.System<SharedMapSystem>().GetMap(Server.DefaultMap);
        var tiles = Ents.EnsureComponent<MapGridComponent>(grid);
        for (var x = 0; x < 4; x++)
            tiles.Tiles[new Vector2i(x, 0)] = new Tile(1);
        var station = Ents.Spawn(null);
        // This name is what the round intro reports as the location.
        Ents.System<MetaDataSystem>().SetEntityName(station, "Station 13");
        Ents.AddComponent<StationDataComponent>(station).Grids.Add(grid);
        return station;
    }

    [Fact]
    public void SpawnedPlayersGetTheirIntroAndCoworkersForTwentySeconds()
    {
        var station = Station(out var grid);
        var joined = new List<(ICommonSession Session, EntityUid Mob)>();
        // Alice and Bob spawn at round start and Carol joins late; all three take the same job.
        foreach (var (name, late) in new[] { ("alice", false), ("bob", false), ("carol", true) })
        {
            var session = Players.Connect(new NetUserId(Guid.NewGuid()), name);
            Players.JoinGame(session);
            var mob = Ents.SpawnEntity(null, new EntityCoordinates(grid, Vector2.Zero));
            Players.SetAttachedEntity(session, mob);
            var profile = new HumanoidCharacterProfile();
            // The alternate title is keyed by job id and must come back in the intro.
            profile.AlternateTitles["StationEngineer"] = new AlternateJobTitle { Name = "Mechanic" };
            Ents.RaiseLocalEvent(new PlayerSpawnCompleteEvent(mob, session, "StationEngineer", late, station, profile));
            joined.Add((session, mob));
        }

        // One tick lets the queued network events reach the sessions.
        Ticks(1);
        var alice = joined[0];
        var intro = Players.Sent(alice.Session).OfType<RoundIntroEvent>().Single();
        Assert.Equal(("Station 13", "StationEngineer", "Mechanic", false), (intro.Location, intro.Job?.Id, intro.AltTitle?.Name, intro.LateJoin));
        var coworkers = Players.Sent(alice.Session).OfType<RoundIntroCoworkersEvent>().Single();
        // Alice's only coworker is Bob: she is not her own coworker, and the late joiner Carol is
        // left out.
        Assert.Equal([Ents.GetNetEntity(joined[1].Mob)], coworkers.Coworkers.Select(c => c.Entity));
        Assert.True(Players.Sent(joined[2].Session).OfType<RoundIntroEvent>().Single().LateJoin);
        // Late joiners get their intro but no coworker list.
        Assert.Empty(Players.Sent(joined[2].Session).OfType<RoundIntroCoworkersEvent>());

        // The coworker is added to Alice's PVS overrides, so she keeps seeing Bob wherever he is.
        var pvs = Ents.System<PvsOverrideSystem>().SessionOverrides;
        Assert.Contains(joined[1].Mob, pvs[alice.Session]);
        // Nineteen seconds at 30 ticks a second, still inside the twenty-second window.
        Ticks(19 * 30);
        Assert.Contains(joined[1].Mob, pvs[alice.Session]);
        // One more second plus two ticks moves past the window, and the override list empties.
        Ticks(30 + 2);
        Assert.Empty(pvs[alice.Session]);
    }

    [Fact]
    public void DropPodRuleLandsAtAJobSpawnAndTheCommanderRadiosIt()
    {
        Station(out var grid);
        // A StationEngineer job spawn at the centre of tile 2, which the pod must find.
        var spawner = Ents.SpawnEntity(null, new EntityCoordinates(grid, new Vector2(2.5f, 0.5f)));
        var point = Ents.AddComponent<SpawnPointComponent>(spawner);
        point.SpawnType = SpawnPointType.Job;
        point.Job = "StationEngineer";

        Ents.System<GameTicker>().StartGameRule("DepartmentDropPodEngineering");

        var pod = Ents.EntityQuery<DropPodComponent>().Single();
        // The pod lands exactly on the job's spawn point.
        Assert.Equal(new Vector2(2.5f, 0.5f), Ents.System<SharedTransformSystem>().GetWorldPosition(pod.Owner));
        // This rule puts two paintbrushes in the pod.
        Assert.Equal(["Paintbrush", "Paintbrush"], pod.Contents.Select(c => c.Id));
        // The host renders localisation keys with their arguments in brackets, which is what the
        // next checks match against.
        var message = Assert.Single(Ents.System<RadioSystem>().Sent);
        Assert.Equal("CentCom", message.Channel.Id);
        Assert.StartsWith("department-drop-pod-commander-name (first: names-first-", message.Name);
        // \d allows any single-digit message variant, and the problem and supplies keys follow the
        // department.
        Assert.Matches(@"^department-drop-pod-message-\d \(problem: department-drop-pod-problem-engineering, supplies: department-drop-pod-supplies-engineering\)$", message.Message);
    }

    [Fact]
    public void ComponentImplantAddsAndTakesBackItsComponents()
    {
        var body = Ents.Spawn(null);
        Ents.AddComponent<MindContainerComponent>(body);
        var implant = Ents.Spawn("ImplantOccluder");

        // The events are raised on the implant by hand, as implanting and removing it would.
        var ev = new ImplantImplantedEvent(implant, body);
        Ents.RaiseLocalEvent(implant, ref ev);
        Assert.True(Ents.HasComponent<OccluderComponent>(body));
        // While implanted, the component set is changed both ways: Occluder is added and
        // MindContainer is taken away.
        Assert.False(Ents.HasComponent<MindContainerComponent>(body));

        var removed = new ImplantRemovedEvent(implant, body);
        Ents.RaiseLocalEvent(implant, ref removed);
        Assert.False(Ents.HasComponent<OccluderComponent>(body));
        // Removing the implant undoes both changes.
        Assert.True(Ents.HasComponent<MindContainerComponent>(body));
    }

    [Fact]
    public void InfectedMobsShowSymptomsAndCoughOnceTheGraceRunsOut()
    {
        var mob = Ents.SpawnEntity("MobHuman", new MapCoordinates(Vector2.Zero, Server.DefaultMap));
        var pending = Ents.AddComponent<PendingZombieComponent>(mob);
        pending.GracePeriod = TimeSpan.FromSeconds(5);
        pending.SymptomInterval = TimeSpan.FromSeconds(2);
        var popups = Ents.System<SharedPopupSystem>().Shown;
        // The grace period is still positive, so no symptom shows.
        Ticks(2);
        Assert.DoesNotContain(popups, p => p.Source == mob);

        // The base game counts the grace period down; once it is out a symptom comes each interval, with a cough.
        pending.GracePeriod = TimeSpan.Zero;
        // With the grace at zero, one tick is enough for the first symptom.
        Ticks(1);
        var symptom = Assert.Single(popups, p => p.Source == mob);
        Assert.Equal(($"zombie-infection-symptom (target: {mob})", PopupType.SmallCaution), (symptom.Message, symptom.Type));
        var cough = Ents.System<SharedAudioSystem>().Played.Single(p => p.Source == mob).Sound;
        Assert.Equal("/Audio/Voice/Human/cough.ogg", Assert.IsType<SoundPathSpecifier>(cough).Path);
        // 58 more ticks stay just under the two-second interval (60 ticks), so there is still only
        // one symptom.
        Ticks(2 * 30 - 2);
        Assert.Single(popups, p => p.Source == mob);
        // Three more ticks cross the interval and bring the second symptom.
        Ticks(3);
        Assert.Equal(2, popups.Count(p => p.Source == mob));
    }

    [Fact]
    public void FloorGoblinCrawlRunsAsTheSharedCrawlSystem()
        => Assert.IsType<CrawlUnderFloorSystem>(Ents.System<SharedCrawlUnderFloorSystem>());
}
