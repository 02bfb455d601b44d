using Content.Host;
using Content.Server.Database;
using Content.Server.GameTicking;
using Content.Server.GameTicking.Presets;
using Content.Server.Maps;
using Content.Shared.Body.Components;
using Content.Shared.Body.Events;
using Content.Shared.Cloning.Events;
using Content.Shared.GameTicking;
using Content.Shared.Damage;
using Content.Shared.Damage.Systems;
using Content.Shared.Humanoid;
using Content.Shared.Mobs;
using Content.Shared.Nutrition;
using Content.Shared.Zombies;
using Content.Velrivo.Shared.Bible;
using Content.Shared.Mobs.Components;
using Content.Shared.Projectiles;
using Content.Velrivo.Common.PlayerListener;
using Content.Shared.Shuttles.Components;
using Content.Shared._Lavaland.Procedural.Components;
using Content.Velrivo.Common.Botany;
using Content.Velrivo.Common.Kitchen;
using Content.Velrivo.Common.Paper;
using Content.Velrivo.Common.Shuttles;
using Content.Velrivo.Common.Surgery;
using Content.Velrivo.Shared.Devil.Contract;
using Content.Velrivo.Shared.Fishing.Events;
using Content.Velrivo.Shared.TapeRecorder;
using Content.Shared.Ghost;
using Content.Shared.Mind;
using Content.Shared.Mind.Components;
using Content.Shared.Roles.Components;
using Content.Velrivo.Server.Achievements;
using Content.Velrivo.Shared.Achievements;
using Microsoft.Data.Sqlite;
using Robust.Server.Player;
using Robust.Shared.Configuration;
using Robust.Shared.GameObjects;
using Robust.Shared.Network;
using Robust.Shared.Player;

namespace Content.Tests;

/// <summary>Achievements (005) in a booted server on a SQLite file of its own.</summary>
public sealed class AchievementTests : IDisposable
{
    private readonly string _dbPath = Path.Combine(Path.GetTempPath(), $"content_ach_{Guid.NewGuid():N}.db");
    private readonly ServerHost _server;

    public AchievementTests()
    {
        _server = ServerHost.Boot(["--cvar", $"database.sqlite_path={_dbPath}"]);
    }

    public void Dispose()
    {
        _server.Shutdown();
        SqliteConnection.ClearAllPools();
        File.Delete(_dbPath);
    }

    private EntityManager Ents => _server.Entities;
    private PlayerManager Players => (PlayerManager) _server.Dependencies.Resolve<IPlayerManager>();
    private AchievementManager Manager => _server.Dependencies.Resolve<AchievementManager>();
    private IServerDbManager Db => _server.Dependencies.Resolve<IServerDbManager>();
    private GameTicker Ticker => _server.Systems.GetEntitySystem<GameTicker>();
    private T Sys<T>() where T : IEntitySystem => _server.Systems.GetEntitySystem<T>();

    private static void WaitFor(Func<bool> done)
    {
        var until = DateTime.UtcNow.AddSeconds(10);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < until, "timed out");
            Thread.Sleep(10);
        }
    }

    /// <summary>A player joins through the player API; once loaded, a mob with a mind holding a job is attached.</summary>
    private (ICommonSession Session, EntityUid Mob) Join(string name, Guid? id = null, Robust.Shared.Map.MapId? map = null)
    {
        var session = Players.Connect(new NetUserId(id ?? Guid.NewGuid()), name);
        WaitFor(() => Manager.IsLoaded(session));
        Players.JoinGame(session);
        var mob = Ents.SpawnEntity(null, new Robust.Shared.Map.MapCoordinates(default, map ?? _server.DefaultMap));
        Ents.AddComponent<BodyComponent>(mob);
        var mind = Ents.Spawn();
        var mindComp = Ents.AddComponent<MindComponent>(mind);
        mindComp.UserId = session.UserId;
        mindComp.OwnedEntity = mob;
        Ents.AddComponent<JobRoleComponent>(mind);
        Ents.AddComponent<MindContainerComponent>(mob).Mind = mind;
        Players.SetAttachedEntity(session, mob);
        return (session, mob);
    }

    private List<T> Sent<T>(ICommonSession session) => Players.Sent(session).OfType<T>().ToList();

    private void Gib(EntityUid mob)
    {
        var ev = new BeingGibbedEvent();
        Ents.EventBus.RaiseLocalEvent(mob, ref ev);
    }

    private int Progress(ICommonSession session, string id)
        => Manager.BuildData(session, _server.Prototypes.Index<AchievementPrototype>(id)).Progress;

    private async Task<AchievementProgress?> Stored(ICommonSession session, string id)
        => (await Db.GetAchievementProgressAsync(session.UserId)).SingleOrDefault(p => p.AchievementId == id);

    [Fact]
    public async Task ProgressUnlocksIsSentStoredAndLoadsAgain()
    {
        var (a, mobA) = Join("alice");
        var (b, _) = Join("bob");
        var id = a.UserId.UserId;

        Ents.EventBus.RaiseNetworkEventFromSession(new RequestAchievementsEvent(), a);
        var hidden = Assert.Single(Sent<AchievementsStateEvent>(a)).Achievements.Single(d => d.Id == "Gibbed");
        Assert.Equal((null, null, 0, 2, null), (hidden.Name, hidden.Description, hidden.Progress, hidden.Max, hidden.UnlockedAt));

        Gib(mobA);
        Assert.Empty(Sent<AchievementUnlockedEvent>(a));
        Gib(mobA);
        var unlocked = Assert.Single(Sent<AchievementUnlockedEvent>(a)).Achievement;
        Assert.Equal(("Gibbed", "achievement-gibbed-name", 2), (unlocked.Id, unlocked.Name, unlocked.Progress));
        Assert.NotNull(unlocked.UnlockedAt);
        Assert.Empty(Sent<AchievementUnlockedEvent>(b));
        Assert.Equal(0, Progress(b, "Gibbed"));
        Gib(mobA);
        Assert.Single(Sent<AchievementUnlockedEvent>(a));

        AchievementProgress? row = null;
        WaitFor(() => (row = Stored(a, "Gibbed").Result) is { UnlockedAt: not null });
        Assert.Equal(2, row!.Progress);

        Players.Disconnect(a);
        Assert.False(Manager.IsLoaded(a));
        var (again, _) = Join("alice", id);
        Assert.True(Sys<AchievementSystem>().IsUnlocked(again, _server.Prototypes.Index<AchievementPrototype>("Gibbed")));

        // The next round reads the stats again: the one player with progress has it.
        Ticker.StartRound();
        WaitFor(() => Manager.GetRarity("Gibbed") > 0f);
        Ents.EventBus.RaiseNetworkEventFromSession(new RequestAchievementsEvent(), again);
        var shown = Assert.Single(Sent<AchievementsStateEvent>(again)).Achievements.Single(d => d.Id == "Gibbed");
        Assert.Equal(("achievement-gibbed-name", 2, 1f), (shown.Name, shown.Progress, shown.Rarity));
        Assert.Equal(unlocked.UnlockedAt!.Value, shown.UnlockedAt!.Value, TimeSpan.FromMilliseconds(1));
    }

    [Fact]
    public async Task DeltasAreSavedOnceByIntervalDisconnectAndRestart()
    {
        var (a, mobA) = Join("alice");
        Gib(mobA);
        _server.Tick(); // the first update saves at once
        WaitFor(() => Stored(a, "Gibbed").Result is { Progress: 1 });
        _server.Tick();
        Players.Disconnect(a);

        var (b, mobB) = Join("bob");
        Gib(mobB);
        Ticker.RestartRound();
        WaitFor(() => Stored(b, "Gibbed").Result is { Progress: 1 });
        Players.Disconnect(b);

        Thread.Sleep(200);
        Assert.Equal(1, (await Stored(a, "Gibbed"))!.Progress);
        Assert.Equal(1, (await Stored(b, "Gibbed"))!.Progress);
    }

    [Fact]
    public void RoundGatingStopsProgress()
    {
        _server.Prototypes.LoadString("""
            - type: gamePreset
              id: Zombie
            - type: gamePreset
              id: Extended
            - type: gameMap
              id: Box
            - type: gameMap
              id: Bagel
            - type: achievement
              id: GibbedOften
              category: General
              condition: !type:GibbedCondition
                count: 100
            """);
        var cfg = _server.Dependencies.Resolve<IConfigurationManager>();
        cfg.SetCVar("achievements.excluded_presets", "Nukeops, Zombie");
        cfg.SetCVar("achievements.excluded_maps", "Box");
        var maps = _server.Dependencies.Resolve<IGameMapManager>();
        var (a, mob) = Join("alice");

        int Counted(Action setup)
        {
            setup();
            var before = Progress(a, "GibbedOften");
            Gib(mob);
            return Progress(a, "GibbedOften") - before;
        }

        void Round(string preset, string map)
        {
            Ticker.Preset = _server.Prototypes.Index<GamePresetPrototype>(preset);
            maps.SelectMap(map);
            Ticker.StartRound();
        }

        Assert.Equal(0, Counted(() => Round("Zombie", "Bagel")));
        Assert.Equal(0, Counted(() => Round("Extended", "Box")));
        Assert.Equal(1, Counted(() => Round("Extended", "Bagel")));
        Assert.Equal(0, Counted(() => cfg.SetCVar("achievements.enabled", false)));
        Assert.Equal(1, Counted(() => cfg.SetCVar("achievements.enabled", true)));
        Assert.Equal(0, Counted(Ticker.EndRound));
        Assert.Equal(1, Counted(() => Round("Extended", "Bagel")));
        Assert.Equal(0, Counted(() => Ents.AddComponent<GhostComponent>(mob)));
        Assert.Equal(1, Counted(() => Ents.RemoveComponent<GhostComponent>(mob)));
        var mind = Ents.GetComponent<MindContainerComponent>(mob).Mind!.Value;
        Assert.Equal(0, Counted(() => Ents.RemoveComponent<JobRoleComponent>(mind)));
    }

    [Fact]
    public void ReloadedAchievementsJoinTheirConditionSystem()
    {
        var (a, mob) = Join("alice");
        _server.Prototypes.LoadString("""
            - type: achievement
              id: GibbedOnce
              category: General
              condition: !type:GibbedCondition
            """);
        Gib(mob);
        Assert.Equal(["GibbedOnce"], Sent<AchievementUnlockedEvent>(a).Select(e => e.Achievement.Id));
    }

    private void Raise<T>(EntityUid uid, T ev)
    {
        Ents.EventBus.RaiseLocalEvent(uid, ref ev);
    }

    private List<string> Unlocks(ICommonSession session) => Sent<AchievementUnlockedEvent>(session).Select(e => e.Achievement.Id).ToList();

    /// <summary>Each event, raised on the first player's mob as the base game raises it, unlocks its achievement for that player alone.</summary>
    private void CreditsOnlyTheOne((string Id, Action<EntityUid> Raise)[] cases)
    {
        var (a, mobA) = Join("alice");
        var (b, _) = Join("bob");
        foreach (var (id, raise) in cases)
        {
            raise(mobA);
            Assert.Equal(id, Unlocks(a).LastOrDefault());
        }

        Assert.Equal(cases.Length, Unlocks(a).Count);
        Assert.Empty(Unlocks(b));
    }

    [Fact]
    public void EventDrivenConditionsCreditTheirPlayer()
    {
        CreditsOnlyTheOne(
        [
            ("Stamp", m => Raise(m, new PaperStampedEvent())),
            ("FoodCooked", m => Raise(m, new FoodCookedEvent(3))),
            ("Harvest", m => Raise(m, new PlantHarvestedEvent(m))),
            ("OrganTransplant", m => Raise(m, new OrganTransplantedEvent())),
            ("DevilContract", m => Raise(m, new DevilContractSignedEvent())),
            ("FishCaught", m => Raise(m, new FishCaughtEvent())),
            ("TapeRecorded", m => Raise(m, new TapeRecordedEvent())),
            ("ShuttleCrushed", m => Raise(m, new ShuttleCrushedEvent())),
            ("Cloned", m => Raise(m, new CloningEvent())),
            ("Succumb", m =>
            {
                Raise(m, new CritSuccumbEvent { Handled = true });
                Raise(m, new CritSuccumbEvent());
            }),
            ("Spawn", m => Ents.RaiseLocalEvent(new PlayerSpawnCompleteEvent(m, false))),
        ]);
    }

    [Fact]
    public void PeriodicConditionsCreditWhereThePlayersAre()
    {
        var maps = Sys<SharedMapSystem>();
        Ents.AddComponent<LavalandMapComponent>(maps.CreateMap(out var lavaland));
        Ents.AddComponent<FTLMapComponent>(maps.CreateMap(out var ftl));
        var (a, _) = Join("alice", map: lavaland);
        var (b, _) = Join("bob", map: ftl);
        var (c, _) = Join("carol");
        var idle = Players.Connect(new NetUserId(Guid.NewGuid()), "dave");
        WaitFor(() => Manager.IsLoaded(idle));

        for (var i = 0; i < 5 * 30; i++)
            _server.Tick();
        Assert.Equal(["LavalandVisit", "PeriodicRequirements"], Unlocks(a).Order());
        Assert.Equal(["PeriodicRequirements"], Unlocks(b));
        Assert.Equal(["PeriodicRequirements"], Unlocks(c));
        Assert.Equal(0, Progress(idle, "PeriodicRequirements"));

        // Lost in FTL on the third check in a row.
        for (var i = 0; i < 6 * 30; i++)
            _server.Tick();
        Assert.Equal(["LostInFtl", "PeriodicRequirements"], Unlocks(b).Order());
        Assert.Equal(["LavalandVisit", "PeriodicRequirements"], Unlocks(a).Order());
    }

    private void ChangeState(EntityUid mob, MobState state, EntityUid? origin)
    {
        var comp = Ents.EnsureComponent<MobStateComponent>(mob);
        var old = comp.CurrentState;
        comp.CurrentState = state;
        Ents.RaiseLocalEvent(mob, new MobStateChangedEvent(mob, comp, old, state, origin), true);
    }

    [Fact]
    public void KillFamilyCreditsKillerVictimOrQuitter()
    {
        var (a, mobA) = Join("alice");
        var (b, mobB) = Join("bob");
        var (c, mobC) = Join("carol");
        var bullet = Ents.Spawn();
        Ents.AddComponent<ProjectileComponent>(bullet).Shooter = mobA;

        ChangeState(mobB, MobState.Dead, mobB); // by itself: nobody
        ChangeState(mobB, MobState.Critical, mobA); // not a kill
        Assert.Empty(Unlocks(a));
        ChangeState(mobB, MobState.Dead, bullet); // the shooter killed
        Assert.Equal(["CausedMobState"], Unlocks(a));
        ChangeState(mobB, MobState.Dead, mobA);
        Assert.Empty(Unlocks(b));
        ChangeState(mobB, MobState.Dead, mobA); // the third time by the same killer
        Assert.Equal(["KilledBySame"], Unlocks(b));

        Ents.RaiseLocalEvent(new PlayerSpawnCompleteEvent(mobC, false));
        ChangeState(mobC, MobState.Critical, mobB);
        Ents.RaiseLocalEvent(new PlayerRageQuitEvent(c.UserId));
        Assert.Equal(["KilledBySame", "KillRageQuit"], Unlocks(b));
        Assert.Equal(["Spawn"], Unlocks(c));
        ChangeState(mobC, MobState.Dead, null); // soon after spawning
        Assert.Equal(["Spawn", "EarlyDeath"], Unlocks(c));
        Assert.Equal(["CausedMobState"], Unlocks(a));
    }

    [Fact]
    public void RoundEndConditionsCreditTheAttachedPlayers()
    {
        var (a, mobA) = Join("alice");
        var (b, mobB) = Join("bob");
        var (c, mobC) = Join("carol");
        var idle = Players.Connect(new NetUserId(Guid.NewGuid()), "dave");
        WaitFor(() => Manager.IsLoaded(idle));
        Ents.RaiseLocalEvent(new PlayerSpawnCompleteEvent(mobA, false));
        Ents.RaiseLocalEvent(new PlayerSpawnCompleteEvent(mobB, false));
        Ents.RaiseLocalEvent(new PlayerSpawnCompleteEvent(mobC, true));
        Ents.RaiseLocalEvent(mobB, new DamageChangedEvent(new DamageSpecifier(), true, null));
        Ents.RaiseLocalEvent(mobA, new DamageChangedEvent(new DamageSpecifier(), false, null));
        // The one living humanoid is a zombie.
        Ents.AddComponent<MobStateComponent>(mobA);
        Ents.AddComponent<HumanoidAppearanceComponent>(mobA);
        Ents.AddComponent<ZombieComponent>(mobA);

        Ticker.EndRound();
        Assert.Equal(["RoundEnd", "Spawn", "Undamaged", "ZombieVictory"], Unlocks(a).Order());
        Assert.Equal(["RoundEnd", "Spawn", "ZombieVictory"], Unlocks(b).Order());
        Assert.Equal(["RoundEnd", "Spawn", "ZombieVictory"], Unlocks(c).Order());
        Assert.Empty(Sent<AchievementUnlockedEvent>(idle));
    }

    [Fact]
    public void PrototypeFilteredConditionsCreditTheUserForTheRightTarget()
    {
        var (a, _) = Join("alice");
        var (b, mobB) = Join("bob");
        var plain = Ents.Spawn();
        Ents.AddComponent<MobStateComponent>(plain);
        var bot = Ents.SpawnEntity("MobWeldbot", new Robust.Shared.Map.MapCoordinates(default, _server.DefaultMap));
        Ents.EnsureComponent<MobStateComponent>(bot);

        Raise(plain, new BibleSmiteUsed(mobB));
        Assert.Empty(Unlocks(b));
        Raise(bot, new BibleSmiteUsed(mobB));
        Raise(plain, new FullyEatenEvent(mobB));
        Assert.Equal(["BibleSmite", "Eaten"], Unlocks(b));
        Assert.Empty(Unlocks(a));
    }
}
