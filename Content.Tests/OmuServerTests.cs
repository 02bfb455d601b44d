/*
 * Boots a server for each test and drives it tick by tick to check several Omu server features:
 * the major and minor lights-out rules, bell sounds that follow a station's alert level, a
 * steal-objective requirement, the smite weapon's melee hit and subtle popup messages. The helpers
 * build stations, grids and powered lights from bare components instead of prototypes, so each
 * test controls which entities count as station lights. xUnit builds the class once per test, so
 * every test gets its own server, and Dispose shuts that server down afterwards. No state carries
 * over between tests.
 */
using System.Numerics;
using Content.Host;
using Content.Omu.Server.Arcade;
using Content.Omu.Server.StationEvents.Components;
using Content.Server.AlertLevel;
using Content.Server.Chat.Managers;
using Content.Server.Chat.Systems;
using Content.Server.GameTicking;
using Content.Server.Power.Components;
using Content.Server.Station.Components;
using Content.Shared.Damage;
using Content.Shared.Light.Components;
using Content.Shared.Mind;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Components;
using Content.Shared.Objectives.Components;
using Content.Shared.Pinpointer;
using Content.Shared.Popups;
using Content.Shared.Projectiles;
using Content.Shared.Silicons.StationAi;
using Content.Shared.Sound.Components;
using Content.Shared.Station.Components;
using Content.Shared.Weapons.Melee.Events;
using Content.Velrivo.Shared.MisandryBox.Smites;
using Robust.Server.Player;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Network;

namespace Content.Tests;

/// <summary>The small Omu server (006) jobs: lights out, alert sounds, the mantle requirement, the smite weapon, subtle messages.</summary>
public sealed class OmuServerTests : IDisposable
{
    /// <summary>
    /// Booted with no arguments when the instance is built. Every helper below reads entities,
    /// systems and the default map from this one host.
    /// </summary>
    private readonly ServerHost _server = ServerHost.Boot([]);

    public void Dispose() => _server.Shutdown();

    private EntityManager Ents => _server.Entities;
    /// <summary>
    /// Fetches the running instance of T from the booted server, so tests act on the same system
    /// that the ticks drive.
    /// </summary>
    private T Sys<T>() where T : IEntitySystem => _server.Systems.GetEntitySystem<T>();

    /// <summary>
    /// Timed behaviour, such as the gap between flicker and damage, only advances through these
    /// calls. Nothing runs between them.
    /// </summary>
    private void Ticks(int count)
    {
        for (var i = 0; i < count; i++)
            _server.Tick();
    }

    /// <summary>
    /// Spawns at (x, 0) on the default map and not on any grid, so an entity made here belongs to
    /// no station. A null proto gives a bare entity.
    /// </summary>
    private EntityUid Spawn(float x = 0f, string? proto = null) => Ents.SpawnEntity(proto, new MapCoordinates(new Vector2(x, 0f), _server.DefaultMap));

    /// <summary>A station entity and a grid of it.</summary>
    private (EntityUid Station, EntityUid Grid) Station()
    {
        // The station is a bare entity that carries only StationDataComponent. Its Grids list is
        // filled by Grid below.
        var station = Ents.Spawn();
        Ents.AddComponent<StationDataComponent>(station);
        return (station, Grid(station));
    }

    /// <summary>A grid, a member of the station when one is given (the station lists it, and it names the station).</summary>
    private EntityUid Grid(EntityUid? station)
    {
        var grid = Spawn();
        Ents.AddComponent<MapGridComponent>(grid);
        Ents.AddComponent<BecomesStationComponent>(grid);
        // Membership is written both ways: the grid's StationMemberComponent points at the
        // station, and the station's Grids list gains the grid. With null, the grid stays outside
        // any station, which the tests use as off-station.
        if (station is { } member)
        {
            Ents.AddComponent<StationMemberComponent>(grid).Station = member;
            Ents.GetComponent<StationDataComponent>(member).Grids.Add(grid);
        }
        return grid;
    }

    private EntityUid Light(EntityUid grid, float x = 0f, bool powered = true)
    {
        // Placed relative to the grid, so the grid is the light's parent and the light sits on
        // that grid's station.
        var light = Ents.SpawnEntity(null, new EntityCoordinates(grid, new Vector2(x, 0f)));
        Ents.AddComponent<PoweredLightComponent>(light);
        Ents.AddComponent<DamageableComponent>(light);
        // Powered is set directly on the receiver. Passing false gives a light that is on the
        // station but unpowered.
        Ents.AddComponent<ApcPowerReceiverComponent>(light).Powered = powered;
        return light;
    }

    /// <summary>
    /// Sums all damage types as a float, so assertions compare plain numbers such as 200.
    /// </summary>
    private static float Damage(DamageableComponent damageable) => damageable.Damage.GetTotal().Float();

    [Fact]
    public void LightsOutMajorAnnouncesFlickersStationLightsThenDamagesEach()
    {
        var (station, grid) = Station();
        // Two powered station lights, one unpowered station light and one light on a grid with no
        // station. Only the first two should be touched.
        var lit = new[] { Light(grid), Light(grid, 40f) };
        var unpowered = Light(grid, powered: false);
        var away = Light(Grid(null));

        // Adding the rule starts it at once, so its announcement is recorded before any tick runs.
        var rule = Sys<GameTicker>().AddGameRule("LightsOutMajor");
        // Raised to 1 so that every chosen light is damaged, which makes the 200 total certain
        // instead of random.
        Ents.GetComponent<LightsOutMajorRuleComponent>(rule).DamageProbability = 1f;
        var announcement = Assert.Single(Sys<ChatSystem>().Announcements);
        Assert.Equal((station, "lights-out-announcement", "lights-out-sender"), (announcement.Station, announcement.Message, announcement.Sender));

        // At 140 ticks the lights have flickered but taken no damage. After 20 more, 160 in all,
        // each light has taken 200.
        Ticks(140);
        Assert.All(lit, l => Assert.True(Ents.GetComponent<PoweredLightComponent>(l).Flickers > 0));
        Assert.All(lit, l => Assert.Equal(0f, Damage(Ents.GetComponent<DamageableComponent>(l))));

        Ticks(20);
        Assert.All(lit, l => Assert.Equal(200f, Damage(Ents.GetComponent<DamageableComponent>(l))));
        foreach (var other in new[] { unpowered, away })
            Assert.Equal((0, 0f), (Ents.GetComponent<PoweredLightComponent>(other).Flickers, Damage(Ents.GetComponent<DamageableComponent>(other))));
        // Once the smashing is over, the rule clears SmashingTime back to null.
        Assert.Null(Ents.GetComponent<LightsOutMajorRuleComponent>(rule).SmashingTime);
    }

    [Fact]
    public void LightsOutMinorDamagesOnlyNearABeaconAndDoesNothingWithoutOne()
    {
        var (_, grid) = Station();
        // The near light sits 5 units from the beacon placed at the origin below, and the far
        // light sits 30 units away.
        var near = Light(grid, 5f);
        var far = Light(grid, 30f);

        // With no beacon on the station, this first minor rule makes no announcement and causes no
        // flicker, even after 160 ticks.
        Sys<GameTicker>().AddGameRule("LightsOutMinor");
        Ticks(160);
        Assert.Empty(Sys<ChatSystem>().Announcements);
        Assert.Equal(0, Ents.GetComponent<PoweredLightComponent>(near).Flickers);

        // A navmap beacon at the grid origin gives the second rule a centre to work from.
        Ents.AddComponent<ConfigurableNavMapBeaconComponent>(Ents.SpawnEntity(null, new EntityCoordinates(grid, Vector2.Zero)));
        var rule = Sys<GameTicker>().AddGameRule("LightsOutMinor");
        Ents.GetComponent<LightsOutMinorRuleComponent>(rule).DamageProbability = 1f;
        Ticks(160);
        Assert.Single(Sys<ChatSystem>().Announcements);
        Assert.True(Ents.GetComponent<PoweredLightComponent>(far).Flickers > 0);
        // The far light still flickers, but only the near one takes the 200 damage, so the flicker
        // reaches further than the damage does.
        Assert.Equal((200f, 0f), (Damage(Ents.GetComponent<DamageableComponent>(near)), Damage(Ents.GetComponent<DamageableComponent>(far))));
    }

    [Fact]
    public void AlertLevelSetsTheUseAndActivateSoundOrTheDefault()
    {
        var (station, grid) = Station();
        // The level is set before the bell spawns, so the bell's first sounds come from the level
        // current at spawn.
        Ents.AddComponent<AlertLevelComponent>(station).CurrentLevel = "blue";

        var uid = Ents.SpawnEntity("AlertLevelBell", new EntityCoordinates(grid, Vector2.Zero));
        var use = Ents.GetComponent<EmitSoundOnUseComponent>(uid);
        var activate = Ents.GetComponent<EmitSoundOnActivateComponent>(uid);
        (string?, string?) Paths() => ((use.Sound as SoundPathSpecifier)?.Path, (activate.Sound as SoundPathSpecifier)?.Path);
        // Both use and activate sounds follow the level. The local function yields null for a
        // sound that is not a path specifier.
        Assert.Equal(("/Audio/Misc/bell_blue.ogg", "/Audio/Misc/bell_blue.ogg"), Paths());

        // Raising the change event directly is enough to update the bell on that station.
        Ents.RaiseLocalEvent(new AlertLevelChangedEvent(station, "red"));
        Assert.Equal(("/Audio/Misc/bell_red.ogg", "/Audio/Misc/bell_red.ogg"), Paths());
        // A level with no bell of its own falls back to the plain bell sound.
        Ents.RaiseLocalEvent(new AlertLevelChangedEvent(station, "gamma"));
        Assert.Equal(("/Audio/Misc/bell.ogg", "/Audio/Misc/bell.ogg"), Paths());
    }

    [Fact]
    public void MantleRequirementFailsUntilAMantleExists()
    {
        var objective = Ents.Spawn("StealCyberneticMantleObjective");
        var mind = Ents.Spawn();

        bool Cancelled()
        {
            // Each check makes a fresh entity with a MindComponent and raises the requirement
            // event on the objective. Cancelled means the objective is refused.
            var ev = new RequirementCheckEvent(mind, Ents.AddComponent<MindComponent>(Ents.Spawn()));
            Ents.EventBus.RaiseLocalEvent(objective, ref ev);
            return ev.Cancelled;
        }

        Assert.True(Cancelled());
        // A mantle spawned at x 100 on the default map, on no grid and away from the mind, is
        // enough to lift the refusal.
        Spawn(100f, "ClothingNeckMantleCybernetic");
        Assert.False(Cancelled());
    }

    [Fact]
    public void SmiteWeaponStrikesPlayersAshesTheRestAndDeletesAll()
    {
        // The concrete PlayerManager is needed for Connect and Sent, which fake a session and
        // capture what it receives.
        var players = (PlayerManager) _server.Dependencies.Resolve<IPlayerManager>();
        var session = players.Connect(new NetUserId(Guid.NewGuid()), "alice");
        var mob = Spawn();
        var mobState = Ents.AddComponent<MobStateComponent>(mob);
        // Attaching the session makes the mob a player for the weapon. The item and the projectile
        // have no player.
        players.SetAttachedEntity(session, mob);
        var item = Spawn(3f);
        var bullet = Spawn();
        Ents.AddComponent<ProjectileComponent>(bullet);
        var weapon = Spawn(proto: "SmiteStaff");

        // One hit lists the player mob, an item 3 units away and a projectile, all struck at once.
        var hit = new MeleeHitEvent([mob, item, bullet], mob, weapon);
        Ents.EventBus.RaiseLocalEvent(weapon, hit);

        Assert.True(hit.Handled);
        Assert.Equal(MobState.Dead, mobState.CurrentState);
        // The player dies, and its session receives exactly one overlay event carrying the given
        // texture.
        var overlay = Assert.Single(players.Sent(session).OfType<ThunderstrikeOverlayEvent>());
        Assert.Equal("/Textures/_Omu/ScreenEffects/JohnStare.png", overlay.Texture);
        var alert = Assert.Single(((ChatManager) _server.Dependencies.Resolve<IChatManager>()).AdminAlerts);
        // The admin alert text begins with the system's name followed by a space.
        Assert.StartsWith("SmiteOnMeleeHit ", alert);
        // Single proves that exactly one Ash entity exists: the item at (3, 0) became ash in
        // place, while the player and the projectile left none.
        var ash = Ents.GetEntities().Single(e => Ents.GetComponent<MetaDataComponent>(e).EntityPrototype?.ID == "Ash");
        Assert.Equal(new Vector2(3f, 0f), Ents.GetComponent<TransformComponent>(ash).LocalPosition);

        // Deletion waits for the next tick, and all three hit entities are gone after it.
        Ticks(1);
        Assert.DoesNotContain(new[] { mob, item, bullet }, e => Ents.EntityExists(e));
    }

    [Fact]
    public void SubtleMessagesComeAtIntervalsUnlessAttackLinesShow()
    {
        var mob = Spawn(proto: "MobHumanSubtleMessages");
        var ai = Spawn(proto: "MobHumanSubtleMessages");
        // Both mobs share one prototype. The second is made a station AI held by a core whose
        // remote entity is eye, and it is parented to that core.
        Ents.AddComponent<StationAiHeldComponent>(ai);
        var core = Spawn();
        var eye = Spawn();
        Ents.AddComponent<StationAiCoreComponent>(core).RemoteEntity = eye;
        Sys<SharedTransformSystem>().SetCoordinates(ai, new EntityCoordinates(core, Vector2.Zero));

        // The mob is in a Polybius attack whose lines are still to come.
        var effects = Ents.AddComponent<PolybiusAttackEffectsComponent>(mob);
        // With a line still queued, and due an hour away so it never shows during the test, the
        // mob counts as under attack.
        effects.PendingLines.Enqueue("polybius-paranoia-start");
        effects.NextLineTime = TimeSpan.FromHours(1);

        // Each comes once in every 60 to 120 seconds.
        Ticks(120 * 30 + 1);
        // The same list is read again after later ticks, since popups keep being added to it.
        var shown = Sys<SharedPopupSystem>().Shown;
        Assert.NotEmpty(shown);
        Assert.All(shown, p =>
        {
            // Every popup so far is an AI line, sent from the core's eye and only to the AI, which
            // shows the attacked mob got none.
            Assert.Contains(p.Message, new[] { "subtle-message-ai-camera", "subtle-message-ai-static" });
            Assert.Equal(eye, p.Source);
            Assert.Equal(new[] { ai }, p.Recipients);
        });

        // Emptying the queue ends the attack, so the mob's own subtle messages can now appear.
        effects.PendingLines.Clear();
        Ticks(120 * 30);
        var popup = shown.First(p => p.Source == mob);
        Assert.Contains(popup.Message, new[] { "subtle-message-footsteps", "subtle-message-watched", "subtle-message-name" });
        // The mob's message comes from the mob itself and goes only to it.
        Assert.Equal(new[] { mob }, popup.Recipients);
    }
}
