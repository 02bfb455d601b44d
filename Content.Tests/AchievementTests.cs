/*
 * Boots a real server against a throwaway SQLite file, joins simulated players through the player
 * manager, raises game events on their mobs, and checks which achievement messages each session
 * was sent and what progress memory and the database hold. Join builds the session, mob and mind
 * that every test starts from. Database calls are asynchronous, so WaitFor pumps the host's posted
 * work until a condition holds. Sent, Unlocks, Progress and Stored read results back. xUnit
 * creates a new instance per test, so each test gets its own server and database file, and Dispose
 * tears both down.
 */
using Content.Host;
using Content.Server.Disposal.Unit;
using Content.Server.GameTicking.Rules.Components;
using Content.Server.Gatherable.Components;
using Content.Server.Holiday.Christmas;
using Content.Server.ImmovableRod;
using Content.Server.Instruments;
using Content.Server.Mining;
using Content.Server.Nuke;
using Content.Server.Players.PlayTimeTracking;
using Content.Server.Power.Components;
using Content.Server.Shuttles.Components;
using Content.Server.Singularity.Events;
using Content.Server.Xenoarchaeology.Artifact.XAE.Components;
using Content.Shared._Lavaland.Aggression;
using Content.Shared.Access.Components;
using Content.Shared.Silicons.Borgs.Components;
using Content.Shared.Destructible;
using Content.Shared.DoAfter;
using Content.Shared.Doors.Components;
using Content.Shared.Examine;
using Content.Shared.Eye.Blinding.Components;
using Content.Shared.GameTicking.Components;
using Content.Shared.Heretic;
using Content.Shared.Interaction.Events;
using Content.Shared.Inventory;
using Content.Shared.Item;
using Content.Shared.Item.ItemToggle;
using Content.Shared.Item.ItemToggle.Components;
using Content.Shared.Kitchen;
using Content.Shared.Medical;
using Content.Shared.MedicalScanner;
using Content.Shared.Nutrition.Components;
using Content.Shared.Polymorph;
using Content.Shared.Prying.Components;
using Content.Shared.Research.Components;
using Content.Shared.Singularity.Components;
using Content.Shared.Slippery;
using Content.Shared.Stacks;
using Content.Shared.Standing;
using Content.Shared.Station.Components;
using Content.Shared.Strip.Components;
using Content.Shared.Stunnable;
using Content.Shared.Throwing;
using Content.Shared.Tools.Components;
using Content.Shared.Tools.Systems;
using Content.Shared.Trigger.Components;
using Content.Shared.Weapons.Melee.Events;
using Content.Shared.Xenoarchaeology.Artifact;
using Content.Shared.Xenoarchaeology.Artifact.Components;
using Content.Velrivo.Common.Gatherable;
using Content.Velrivo.Server.Blob.GameTicking;
using Content.Velrivo.Shared.Blob.Components;
using Content.Velrivo.Shared.Pirates.Roles;
using Content.Velrivo.Shared.SlotMachine;
using Content.Velrivo.Shared.Vehicles;
using Robust.Shared.Containers;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Physics.Events;
using Content.Server.Database;
using Content.Server.GameTicking;
using Content.Server.GameTicking.Presets;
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
    /// <summary>
    /// The N-formatted Guid makes the file name unique per instance, so no two tests share a
    /// database file.
    /// </summary>
    private readonly string _dbPath = Path.Combine(Path.GetTempPath(), $"content_ach_{Guid.NewGuid():N}.db");
    private readonly ServerHost _server;

    public AchievementTests()
    {
        // Besides the database path, map Box is excluded from achievements at boot;
        // RoundGatingStopsProgress expects a round on Box to count nothing.
        _server = ServerHost.Boot(["--cvar", $"database.sqlite_path={_dbPath}", "--cvar", "achievements.excluded_maps=Box"]);
    }

    public void Dispose()
    {
        // The order matters: the server is shut down first, then pooled SQLite connections, which
        // can keep the file open, are cleared, and only then is the file deleted.
        _server.Shutdown();
        SqliteConnection.ClearAllPools();
        File.Delete(_dbPath);
    }

    private EntityManager Ents => _server.Entities;
    /// <summary>
    /// The cast gives the tests the concrete type they call Connect, JoinGame, SetAttachedEntity,
    /// Sent and Disconnect on.
    /// </summary>
    private PlayerManager Players => (PlayerManager) _server.Dependencies.Resolve<IPlayerManager>();
    private AchievementManager Manager => _server.Dependencies.Resolve<AchievementManager>();
    private IServerDbManager Db => _server.Dependencies.Resolve<IServerDbManager>();
    private GameTicker Ticker => _server.Systems.GetEntitySystem<GameTicker>();
    private T Sys<T>() where T : IEntitySystem => _server.Systems.GetEntitySystem<T>();

    /// <summary>Waits on the host's thread, running what the database's awaits resume with (no tick passes).</summary>
    private void WaitFor(Func<bool> done)
    {
        // The condition is checked before any sleep, so an already-true condition returns at once;
        // otherwise the loop polls every 10 ms and fails the test after ten seconds.
        var until = DateTime.UtcNow.AddSeconds(10);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < until, "timed out");
            Thread.Sleep(10);
            // Runs continuations posted to the host's context, which is where awaited database
            // calls resume; without it a load or save never completes and the wait times out.
            _server.Context.RunPosted();
        }
    }

    /// <summary>A player joins through the player API; once loaded, a mob with a mind holding a job is attached.</summary>
    private (ICommonSession Session, EntityUid Mob) Join(string name, Guid? id = null, Robust.Shared.Map.MapId? map = null)
    {
        // Passing the same id again, as ProgressUnlocksIsSentStoredAndLoadsAgain does, reconnects
        // as the same user, so stored progress is loaded for them.
        var session = Players.Connect(new NetUserId(id ?? Guid.NewGuid()), name);
        // Joining only after the manager reports the session loaded means events raised later are
        // counted against loaded data.
        WaitFor(() => Manager.IsLoaded(session));
        Players.JoinGame(session);
        // A prototype-less entity at the map origin, on the default map unless another is given.
        var mob = Ents.SpawnEntity(null, new Robust.Shared.Map.MapCoordinates(default, map ?? _server.DefaultMap));
        Ents.AddComponent<BodyComponent>(mob);
        // The mind is a separate entity linked both ways: it names the user and the owned mob, and
        // the mob's container points back at it.
        var mind = Ents.Spawn();
        var mindComp = Ents.AddComponent<MindComponent>(mind);
        mindComp.UserId = session.UserId;
        mindComp.OwnedEntity = mob;
        // RoundGatingStopsProgress shows that removing this job role from the mind stops progress,
        // so the default mob only counts because of it.
        Ents.AddComponent<JobRoleComponent>(mind);
        Ents.AddComponent<MindContainerComponent>(mob).Mind = mind;
        // Attaching the mob is what lets TryGetSessionByEntity find the session from the mob,
        // which Spawned and the Playtime case rely on.
        Players.SetAttachedEntity(session, mob);
        return (session, mob);
    }

    /// <summary>The mob's player spawns into the round, raised with the player's session as the game ticker does.</summary>
    private void Spawned(EntityUid mob, bool lateJoin = false)
    {
        Players.TryGetSessionByEntity(mob, out var session);
        // The session is null-forgiven, so this assumes the mob is attached to a player; the last
        // arguments are filled with defaults or empties.
        Ents.RaiseLocalEvent(new PlayerSpawnCompleteEvent(mob, session!, null, lateJoin, default, new()));
    }

    /// <summary>
    /// The recorded messages accumulate over the whole test, so counts are cumulative; after a
    /// third gib there is still exactly one unlock message.
    /// </summary>
    private List<T> Sent<T>(ICommonSession session) => Players.Sent(session).OfType<T>().ToList();

    private void Gib(EntityUid mob)
    {
        // Only the event is raised, by reference; the mob is not removed, so the same mob can be
        // gibbed again.
        var ev = new BeingGibbedEvent();
        Ents.EventBus.RaiseLocalEvent(mob, ref ev);
    }

    /// <summary>
    /// Reads progress from the manager's in-memory data for the session, not from the database.
    /// </summary>
    private int Progress(ICommonSession session, string id)
        => Manager.BuildData(session, _server.Prototypes.Index<AchievementPrototype>(id)).Progress;

    private AchievementProgress? Stored(ICommonSession session, string id)
    {
        // Returns null when no row exists for the id; SingleOrDefault throws if two rows share it.
        var rows = Db.GetAchievementProgressAsync(session.UserId);
        WaitFor(() => rows.IsCompleted);
        return rows.Result.SingleOrDefault(p => p.AchievementId == id);
    }

    [Fact]
    public void ProgressUnlocksIsSentStoredAndLoadsAgain()
    {
        var (a, mobA) = Join("alice");
        var (b, _) = Join("bob");
        var id = a.UserId.UserId;

        Ents.EventBus.RaiseNetworkEventFromSession(new RequestAchievementsEvent(), a);
        var state = Assert.Single(Sent<AchievementsStateEvent>(a)).Achievements;
        // Gibbed is hidden: before unlocking, its name, description and unlock time are withheld,
        // while progress 0 and the maximum of 2 are still sent.
        var hidden = state.Single(d => d.Id == "Gibbed");
        Assert.Equal((null, null, 0, 2, null), (hidden.Name, hidden.Description, hidden.Progress, hidden.Max, hidden.UnlockedAt));
        // Every other achievement must carry a name and description; the id is the failure
        // message.
        Assert.All(state.Where(d => d != hidden), d => Assert.True(d is { Name: not null, Description: not null }, d.Id));

        Gib(mobA);
        // One gib of the two needed sends no unlock.
        Assert.Empty(Sent<AchievementUnlockedEvent>(a));
        Gib(mobA);
        var unlocked = Assert.Single(Sent<AchievementUnlockedEvent>(a)).Achievement;
        Assert.Equal(("Gibbed", "achievement-gibbed-name", 2), (unlocked.Id, unlocked.Name, unlocked.Progress));
        Assert.NotNull(unlocked.UnlockedAt);
        // Bob was never gibbed, so he gets no message and his progress stays 0.
        Assert.Empty(Sent<AchievementUnlockedEvent>(b));
        Assert.Equal(0, Progress(b, "Gibbed"));
        Gib(mobA);
        // A third gib past the maximum sends no second unlock.
        Assert.Single(Sent<AchievementUnlockedEvent>(a));

        AchievementProgress? row = null;
        // The row is captured inside the lambda; the save is asynchronous, so the wait lasts until
        // a stored row shows the unlock.
        WaitFor(() => (row = Stored(a, "Gibbed")) is { UnlockedAt: not null });
        Assert.Equal(2, row!.Progress);

        Players.Disconnect(a);
        // Disconnecting drops the session's loaded data.
        Assert.False(Manager.IsLoaded(a));
        var (again, _) = Join("alice", id);
        // The rejoin loads from the database, so the unlock survives the disconnect.
        Assert.True(Sys<AchievementSystem>().IsUnlocked(again, _server.Prototypes.Index<AchievementPrototype>("Gibbed")));

        // The next round reads the stats again: the one player with progress has it.
        Ticker.StartRound();
        WaitFor(() => Manager.GetRarity("Gibbed") > 0f);
        Ents.EventBus.RaiseNetworkEventFromSession(new RequestAchievementsEvent(), again);
        var shown = Assert.Single(Sent<AchievementsStateEvent>(again)).Achievements.Single(d => d.Id == "Gibbed");
        Assert.Equal(("achievement-gibbed-name", 2, 1f), (shown.Name, shown.Progress, shown.Rarity));
        // The unlock time shown after reloading must match the one first sent, within one
        // millisecond to allow for the round-trip through storage.
        Assert.Equal(unlocked.UnlockedAt!.Value, shown.UnlockedAt!.Value, TimeSpan.FromMilliseconds(1));
    }

    [Fact]
    public void DeltasAreSavedOnceByIntervalDisconnectAndRestart()
    {
        var (a, mobA) = Join("alice");
        Gib(mobA);
        _server.Tick(); // the first update saves at once
        WaitFor(() => Stored(a, "Gibbed") is { Progress: 1 });
        // This second tick must not write the same progress again.
        _server.Tick();
        Players.Disconnect(a);

        var (b, mobB) = Join("bob");
        // Bob's gib is saved by the round restart, not by a tick.
        Gib(mobB);
        Ticker.RestartRound();
        WaitFor(() => Stored(b, "Gibbed") is { Progress: 1 });
        Players.Disconnect(b);

        // Pumping posted work for another 200 ms lets any late save finish; if a delta were
        // written twice, by a disconnect after the interval save or after the restart save, the
        // stored count would read 2 instead of 1.
        var settled = DateTime.UtcNow.AddMilliseconds(200);
        WaitFor(() => DateTime.UtcNow > settled);
        Assert.Equal(1, Stored(a, "Gibbed")!.Progress);
        Assert.Equal(1, Stored(b, "Gibbed")!.Progress);
    }

    [Fact]
    public void RoundGatingStopsProgress()
    {
        // Prototypes loaded at runtime add the presets and maps used below, and GibbedOften needs
        // 100 gibs, so it never unlocks here and every counted gib shows up as plain progress.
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
        // Zombie follows a space in this list, and the first case still expects a Zombie round to
        // count nothing.
        cfg.SetCVar("achievements.excluded_presets", "Nukeops, Zombie");
        var (a, mob) = Join("alice");

        // Runs the setup, gibs once and returns the change in progress: 1 if the gib counted, 0 if
        // something gated it.
        int Counted(Action setup)
        {
            setup();
            var before = Progress(a, "GibbedOften");
            Gib(mob);
            return Progress(a, "GibbedOften") - before;
        }

        // Sets the preset and the map cvar before starting the round, so the round starts on them.
        void Round(string preset, string map)
        {
            Ticker.Preset = _server.Prototypes.Index<GamePresetPrototype>(preset);
            cfg.SetCVar("game.map", map);
            Ticker.StartRound();
        }

        // Each case keeps the state left by the ones before: an excluded preset, then the map
        // excluded at boot, then an allowed pair counts.
        Assert.Equal(0, Counted(() => Round("Zombie", "Bagel")));
        Assert.Equal(0, Counted(() => Round("Extended", "Box")));
        Assert.Equal(1, Counted(() => Round("Extended", "Bagel")));
        Assert.Equal(0, Counted(() => cfg.SetCVar("achievements.enabled", false)));
        Assert.Equal(1, Counted(() => cfg.SetCVar("achievements.enabled", true)));
        // After the round ends nothing counts, so the next case starts a new round.
        Assert.Equal(0, Counted(Ticker.EndRound));
        Assert.Equal(1, Counted(() => Round("Extended", "Bagel")));
        // A ghost component on the mob gates progress, and removing it restores counting.
        Assert.Equal(0, Counted(() => Ents.AddComponent<GhostComponent>(mob)));
        Assert.Equal(1, Counted(() => Ents.RemoveComponent<GhostComponent>(mob)));
        var mind = Ents.GetComponent<MindContainerComponent>(mob).Mind!.Value;
        // From here the job role stays removed: a pirate role alone does not count, and only
        // setting its Antag flag restores progress.
        Assert.Equal(0, Counted(() => Ents.RemoveComponent<JobRoleComponent>(mind)));
        Assert.Equal(0, Counted(() => Ents.AddComponent<PirateRoleComponent>(mind)));
        Assert.Equal(1, Counted(() => Ents.GetComponent<PirateRoleComponent>(mind).Antag = true));
    }

    [Fact]
    public void ReloadedAchievementsJoinTheirConditionSystem()
    {
        var (a, mob) = Join("alice");
        // Loaded after the player joined and mid-round, so the new achievement must still be
        // attached to the gib condition's handling.
        _server.Prototypes.LoadString("""
            - type: achievement
              id: GibbedOnce
              category: General
              condition: !type:GibbedCondition
            """);
        Gib(mob);
        // Without a count the condition unlocks on one gib, while Gibbed needs two, so GibbedOnce
        // is the only unlock.
        Assert.Equal(["GibbedOnce"], Sent<AchievementUnlockedEvent>(a).Select(e => e.Achievement.Id));
    }

    private void Raise<T>(EntityUid uid, T ev)
    {
        // Raised by reference, so handlers of struct events see the same instance.
        Ents.EventBus.RaiseLocalEvent(uid, ref ev);
    }

    /// <summary>An entity on the default map with the given components.</summary>
    private EntityUid Thing(params Type[] comps)
    {
        // Spawned at the default map's origin, so it shares the map with the mob Join creates by
        // default.
        var uid = Ents.SpawnEntity(null, new MapCoordinates(default, _server.DefaultMap));
        foreach (var type in comps)
            Ents.AddComponent(uid, (IComponent) Activator.CreateInstance(type)!);
        return uid;
    }

    /// <summary>A do-after's event as it is raised when the do-after ends.</summary>
    private T Done<T>(T ev, EntityUid user, EntityUid? target = null) where T : DoAfterEvent
    {
        // Handlers read the user and target from the event's DoAfter, so only those and the event
        // are filled in; the rest is left default.
        ev.DoAfter = new DoAfter(default, new DoAfterArgs(Ents, user, default, ev, null, target), default, default);
        return ev;
    }

    private void InsertInto(EntityUid uid, Type owner)
    {
        var containers = Sys<SharedContainerSystem>();
        // The entity is put into a slot of a fresh entity carrying the given component, then taken
        // out again, so the next case starts with the mob outside any container.
        containers.Insert(uid, containers.EnsureContainer<ContainerSlot>(Thing(owner), "slot"));
        containers.TryRemoveFromContainer(uid);
    }

    /// <summary>
    /// Ids in the order the unlock messages were sent.
    /// </summary>
    private List<string> Unlocks(ICommonSession session) => Sent<AchievementUnlockedEvent>(session).Select(e => e.Achievement.Id).ToList();

    /// <summary>Each event, raised on the first player's mob as the base game raises it, unlocks its achievement for that player alone.</summary>
    private void CreditsOnlyTheOne((string Id, Action<EntityUid> Raise)[] cases)
    {
        var (a, mobA) = Join("alice");
        // Bob stands on a separate map, so anything credited by nearness to alice must not reach
        // him.
        Sys<SharedMapSystem>().CreateMap(out var elsewhere);
        var (b, _) = Join("bob", map: elsewhere);
        foreach (var (id, raise) in cases)
        {
            raise(mobA);
            // The cases run in order on one mob, so each case's achievement must be the newest
            // unlock.
            Assert.Equal(id, Unlocks(a).LastOrDefault());
        }

        // Exactly one unlock per case: no case unlocks twice and none unlocks anything extra.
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
                // Raised once marked handled and once not; the count check still allows only one
                // Succumb unlock across both.
                Raise(m, new CritSuccumbEvent { Handled = true });
                Raise(m, new CritSuccumbEvent());
            }),
            ("Spawn", m => Spawned(m)),
            ("AirlockPry", m => Raise(Thing(typeof(AirlockComponent)), new PriedEvent(m))),
            ("ArtifactExplosion", m => Raise(Thing(typeof(XenoArtifactNodeComponent), typeof(XAETriggerExplosivesComponent)), new XenoArtifactNodeActivatedEvent(m))),
            ("BrainInMmi", m =>
            {
                Ents.AddComponent<BrainComponent>(m);
                InsertInto(m, typeof(MMIComponent));
            }),
            ("DisposalFlushed", m => InsertInto(m, typeof(DisposalHolderComponent))),
            ("Destroy", m =>
            {
                // The damage names alice as its origin before the pile is destroyed, so the
                // destruction can be credited to her.
                var pile = Ents.SpawnEntity("GiftPile", new MapCoordinates(default, _server.DefaultMap));
                Raise(pile, new DamageChangedEvent(new DamageSpecifier(), true, m));
                Raise(pile, new DestructionEventArgs());
            }),
            ("ExamineMeteor", m =>
            {
                var meteor = Thing(typeof(MeteorComponent));
                // Raised once with the last argument false and once with it true; together they
                // give a single unlock.
                Raise(meteor, new ExaminedEvent(meteor, m, false));
                Raise(meteor, new ExaminedEvent(meteor, m, true));
            }),
            ("PunchMeteor", m => Raise(Thing(typeof(MeteorComponent)), new AttackedEvent(m, m))),
            ("Gather", m =>
            {
                var bullet = Thing();
                // Alice is the projectile's shooter, and the gatherable entity is gathered by the
                // projectile, not by her.
                Ents.AddComponent<ProjectileComponent>(bullet).Shooter = m;
                Raise(Thing(typeof(GatherableComponent)), new GatheredEvent(bullet));
            }),
            ("HarmBaton", m => Raise(Thing(typeof(HumanoidAppearanceComponent)), new AttackedEvent(Thing(typeof(StunbatonComponent), typeof(ItemToggleComponent)), m))),
            ("HereticAscension", m =>
            {
                var mind = Ents.GetComponent<MindContainerComponent>(m).Mind!.Value;
                // The heretic component and the ascension event are on the mind, not on the mob.
                Ents.AddComponent<HereticComponent>(mind);
                Raise(mind, new EventHereticAscension());
            }),
            ("Hug", m => Raise(Thing(typeof(HumanoidAppearanceComponent)), new InteractionSuccessEvent(m))),
            ("MicrowaveId", m => Raise(Thing(typeof(AccessComponent), typeof(IdCardComponent)), new BeingMicrowavedEvent(m))),
            ("Pickpocket", m =>
            {
                // Two do-afters with alice as user, differing in the first flag; one Pickpocket
                // unlock must result.
                Raise(m, Done(new StrippableDoAfterEvent(true, false), m));
                Raise(m, Done(new StrippableDoAfterEvent(false, false), m));
            }),
            ("Playtime", m =>
            {
                Players.TryGetSessionByEntity(m, out var session);
                // Two hours on the Overall tracker for alice's session, found through the attached
                // mob.
                _server.Dependencies.Resolve<PlayTimeTrackingManager>().AddTimeToTracker(session!, "Overall", TimeSpan.FromHours(2));
            }),
            ("PrizeWon", m => Raise(m, new PrizeWonEvent("Jackpot", m))),
            ("ReturnToSender", m =>
            {
                var (grenade, victim) = (Thing(typeof(ActiveTimerTriggerComponent)), Thing());
                // The armed grenade's User is the victim, and alice throws it back at that victim.
                Ents.AddComponent<TimerTriggerComponent>(grenade).User = victim;
                Raise(grenade, new ThrowDoHitEvent(victim, new ThrownItemComponent { Thrower = m }));
            }),
            ("ScanDead", m =>
            {
                var corpse = Thing();
                // The health analyzer's do-after ends with alice as user and a dead mob as target.
                Ents.AddComponent<MobStateComponent>(corpse).CurrentState = MobState.Dead;
                Raise(Thing(typeof(ItemComponent), typeof(HealthAnalyzerComponent)), Done(new HealthAnalyzerDoAfterEvent(), m, corpse));
            }),
            ("SingularityBusted", m =>
            {
                var shot = Thing();
                Ents.AddComponent<ProjectileComponent>(shot).Shooter = m;
                // The singularity's event horizon consumes a projectile alice fired.
                Raise(shot, new EventHorizonConsumedEntityEvent(Thing(typeof(SingularityComponent))));
            }),
            ("Slip", m => Raise(Thing(typeof(SlipperyComponent)), new SlipEvent(m))),
            ("Smoke", m =>
            {
                // A mask slot is added so the cigarette can be force-equipped on alice before it
                // runs out.
                Ents.AddComponent<InventoryComponent>(m).Slots.Add(new SlotDefinition { Name = "mask" });
                var cigarette = Thing(typeof(SmokableComponent));
                Sys<InventorySystem>().TryEquip(m, cigarette, "mask", force: true);
                Raise(cigarette, new SmokableSolutionEmptyEvent());
            }),
            ("Suicide", m => Raise(m, new SuicideGhostEvent(m))),
            ("ToggleItem", m => Sys<ItemToggleSystem>().TryActivate(Thing(typeof(ItemToggleComponent), typeof(RequiresEyeProtectionComponent)), m)),
            ("UnprotectedWelding", m =>
            {
                Ents.AddComponent<BlindableComponent>(m);
                var welder = Thing(typeof(ItemComponent));
                var eyes = Ents.AddComponent<RequiresEyeProtectionComponent>(welder);
                (eyes.Toggled, eyes.StatusEffectTime) = (true, TimeSpan.FromSeconds(1));
                Raise(welder, new ToolUseAttemptEvent(m));
            }),
            ("VehicleHorn", m => Raise(Thing(typeof(VehicleComponent)), new VehicleHornedEvent(m))),
            ("WeldDoor", m => Raise(Thing(typeof(DoorComponent), typeof(WeldableComponent)), Done(new WeldFinishedEvent(), m))),
            ("Chronofield", m => Ents.SpawnEntity("Chronofield", new MapCoordinates(default, _server.DefaultMap))),
        ]);
    }

    [Fact]
    public void PeriodicConditionsCreditWhereThePlayersAre()
    {
        var maps = Sys<SharedMapSystem>();
        // One map is marked as lavaland and another as an FTL map; carol stays on the default map.
        Ents.AddComponent<LavalandMapComponent>(maps.CreateMap(out var lavaland));
        Ents.AddComponent<FTLMapComponent>(maps.CreateMap(out var ftl));
        var (a, mobA) = Join("alice", map: lavaland);
        var (b, mobB) = Join("bob", map: ftl);
        var (c, mobC) = Join("carol");
        // Dave connects but never joins or gets a mob, and must end with no progress at all.
        var idle = Players.Connect(new NetUserId(Guid.NewGuid()), "dave");
        WaitFor(() => Manager.IsLoaded(idle));

        // Alice and carol play in one band; alice is far from the station's grid on her map.
        var master = Thing();
        var lead = Ents.AddComponent<InstrumentComponent>(master);
        (lead.Playing, lead.InstrumentPlayer) = (true, mobA);
        var follower = Ents.AddComponent<InstrumentComponent>(Thing());
        (follower.Playing, follower.Master, follower.InstrumentPlayer) = (true, master, mobC);
        var station = Ents.AddComponent<StationDataComponent>(Ents.Spawn());
        // The station's only grid sits 200 units along x on lavaland, while alice stands at that
        // map's origin.
        var stationGrid = Ents.SpawnEntity(null, new MapCoordinates(new(200, 0), lavaland));
        Ents.AddComponent<MapGridComponent>(stationGrid);
        station.Grids.Add(stationGrid);
        // Carol carries enough credits and stands on a grid with enough power.
        Ents.AddComponent<InventoryComponent>(mobC).Slots.Add(new SlotDefinition { Name = "pocket" });
        var cash = Thing();
        var stack = Ents.AddComponent<StackComponent>(cash);
        (stack.StackTypeId, stack.Count) = ("Credit", 100);
        Sys<InventorySystem>().TryEquip(mobC, cash, "pocket", force: true);
        var grid = Thing(typeof(MapGridComponent));
        // A supplier of 1,000,000 on a separate grid, to which carol is then moved.
        Ents.AddComponent<PowerSupplierComponent>(Ents.SpawnEntity(null, new EntityCoordinates(grid, default))).CurrentSupply = 1_000_000;
        Sys<SharedTransformSystem>().SetCoordinates(mobC, new EntityCoordinates(grid, default));

        // 150 ticks, long enough for the periodic checks to run.
        for (var i = 0; i < 5 * 30; i++)
            _server.Tick();
        // Bob, alone on the FTL map with nothing else set up, unlocks only PeriodicRequirements in
        // this first stretch.
        Assert.Equal(["Band", "DistanceFromStation", "LavalandVisit", "PeriodicRequirements"], Unlocks(a).Order());
        Assert.Equal(["PeriodicRequirements"], Unlocks(b));
        Assert.Equal(["Band", "CarryingStack", "PeriodicRequirements", "PowerSupply"], Unlocks(c).Order());
        Assert.Equal(0, Progress(idle, "PeriodicRequirements"));

        // Lost in FTL on the third check in a row; hit by a rod and alive five seconds later.
        Ents.AddComponent<MobStateComponent>(mobB);
        Raise(mobB, new StartCollideEvent(mobB, Thing(typeof(ImmovableRodComponent))));
        // 180 more ticks cover both the later FTL checks and the time after the rod hit.
        for (var i = 0; i < 6 * 30; i++)
            _server.Tick();
        Assert.Equal(["LostInFtl", "PeriodicRequirements", "RodSurvived"], Unlocks(b).Order());
        // Alice's list is unchanged, so periodic checks never unlock the same achievement again.
        Assert.Equal(["Band", "DistanceFromStation", "LavalandVisit", "PeriodicRequirements"], Unlocks(a).Order());
    }

    private void ChangeState(EntityUid mob, MobState state, EntityUid? origin)
    {
        // Records the old state and raises the change with its origin, which is what the kill
        // conditions read.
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

        // Counting alice's kills of bob: the bullet she shot, then two direct ones; the third
        // unlocks KilledBySame for bob, so a projectile counts as its shooter.
        ChangeState(mobB, MobState.Dead, mobB); // by itself: nobody
        ChangeState(mobB, MobState.Critical, mobA); // not a kill
        Assert.Empty(Unlocks(a));
        ChangeState(mobB, MobState.Dead, bullet); // the shooter killed
        Assert.Equal(["CausedMobState"], Unlocks(a));
        ChangeState(mobB, MobState.Dead, mobA);
        Assert.Empty(Unlocks(b));
        ChangeState(mobB, MobState.Dead, mobA); // the third time by the same killer
        Assert.Equal(["KilledBySame"], Unlocks(b));

        Spawned(mobC);
        ChangeState(mobC, MobState.Critical, mobB);
        // Carol quits while critical from bob's attack, and bob is credited.
        Ents.RaiseLocalEvent(new PlayerRageQuitEvent(c.UserId));
        Assert.Equal(["KilledBySame", "KillRageQuit"], Unlocks(b));
        Assert.Equal(["Spawn"], Unlocks(c));
        // A death with no origin still counts for the victim, as carol just spawned.
        ChangeState(mobC, MobState.Dead, null); // soon after spawning
        Assert.Equal(["Spawn", "EarlyDeath"], Unlocks(c));

        // The dead drops what it holds; the boss's killers, and who defibrillates, are credited.
        Raise(mobC, new DropHandItemsEvent());
        Raise(Thing(typeof(AggressiveComponent)), new AggressiveKilledEvent([mobA]));
        Raise(mobC, new TargetBeforeDefibrillatorZapsEvent(mobC));
        Raise(mobC, new TargetBeforeDefibrillatorZapsEvent(mobB));
        // Defibrillation credits bob only once carol is alive again; the self-targeted attempt
        // unlocked nothing for carol.
        Raise(mobC, new TargetDefibrillatedEvent(mobB)); // still dead: not revived
        ChangeState(mobC, MobState.Alive, null);
        Raise(mobC, new TargetDefibrillatedEvent(mobB));
        Assert.Equal(["Spawn", "EarlyDeath", "MobStateEntered"], Unlocks(c));
        Assert.Equal(["KilledBySame", "KillRageQuit", "DefibrillateAttempt", "Defibrillate"], Unlocks(b));
        // Alice was named among the boss's killers.
        Assert.Equal(["CausedMobState", "BossKill"], Unlocks(a));
    }

    [Fact]
    public void RoundEndConditionsCreditTheAttachedPlayers()
    {
        var (a, mobA) = Join("alice");
        var (b, mobB) = Join("bob");
        var (c, mobC) = Join("carol");
        var idle = Players.Connect(new NetUserId(Guid.NewGuid()), "dave");
        WaitFor(() => Manager.IsLoaded(idle));
        Spawned(mobA);
        Spawned(mobB);
        Spawned(mobC, true);
        // The flag is true for bob and false for alice; only alice ends with Undamaged.
        Ents.RaiseLocalEvent(mobB, new DamageChangedEvent(new DamageSpecifier(), true, null));
        Ents.RaiseLocalEvent(mobA, new DamageChangedEvent(new DamageSpecifier(), false, null));
        // The one living humanoid is a zombie.
        Ents.AddComponent<MobStateComponent>(mobA);
        Ents.AddComponent<HumanoidAppearanceComponent>(mobA);
        Ents.AddComponent<ZombieComponent>(mobA);

        // Alice, the captain, and bob are on the station's grid, which leaves as the emergency shuttle; carol is not.
        Ents.GetComponent<JobRoleComponent>(Ents.GetComponent<MindContainerComponent>(mobA).Mind!.Value).JobPrototype = "Captain";
        // The grid is both the station's grid and an emergency shuttle; alice and bob stand on it.
        var grid = Thing(typeof(MapGridComponent), typeof(EmergencyShuttleComponent));
        var station = Ents.Spawn();
        Ents.AddComponent<StationDataComponent>(station).Grids.Add(grid);
        Sys<SharedTransformSystem>().SetCoordinates(mobA, new EntityCoordinates(grid, default));
        Sys<SharedTransformSystem>().SetCoordinates(mobB, new EntityCoordinates(grid, default));
        Ticker.StartRound();

        // One active rule entity carries a critical blob stage and a nuke win condition; a blob
        // core is then deleted, and a nuke goes off on the station.
        var rules = Thing(typeof(ActiveGameRuleComponent));
        Ents.AddComponent<BlobRuleComponent>(rules).Stage = BlobStage.Critical;
        Ents.AddComponent<NukeopsRuleComponent>(rules).WinConditions.Add(WinCondition.NukeExploded);
        Ents.DeleteEntity(Thing(typeof(BlobCoreComponent)));
        var research = Ents.SpawnEntity(null, new EntityCoordinates(grid, default));
        // The research database on the shuttle grid is then marked as modified.
        Ents.AddComponent<TechnologyDatabaseComponent>(research).SupportedDisciplines.Add("Industrial");
        Raise(research, new TechnologyDatabaseModifiedEvent());
        Ents.RaiseLocalEvent(new NukeExplodedEvent(station));

        Ticker.EndRound();
        // These are already in sorted order, so carol's sorted list is compared with them as they
        // stand.
        string[] all = ["BlobDefeated", "CommandProtected", "NukiePayback", "RoundEnd", "Spawn", "ZombieVictory"];
        Assert.Equal(all.Concat(["Catastrophe", "ResearchComplete", "Undamaged"]).Order(), Unlocks(a).Order());
        Assert.Equal(all.Concat(["Catastrophe", "ResearchComplete"]).Order(), Unlocks(b).Order());
        Assert.Equal(all, Unlocks(c).Order());
        // A connected player with no mob receives nothing at round end.
        Assert.Empty(Sent<AchievementUnlockedEvent>(idle));
    }

    [Fact]
    public void PrototypeFilteredConditionsCreditTheUserForTheRightTarget()
    {
        var (a, _) = Join("alice");
        var (b, mobB) = Join("bob");
        var plain = Ents.Spawn();
        Ents.AddComponent<MobStateComponent>(plain);
        // The bot comes from the MobWeldbot prototype, while the plain mob has none.
        var bot = Ents.SpawnEntity("MobWeldbot", new Robust.Shared.Map.MapCoordinates(default, _server.DefaultMap));
        Ents.EnsureComponent<MobStateComponent>(bot);

        Raise(plain, new BibleSmiteUsed(mobB));
        // A smite on a mob without the right prototype unlocks nothing; the bot's does.
        Assert.Empty(Unlocks(b));
        Raise(bot, new BibleSmiteUsed(mobB));
        Raise(plain, new FullyEatenEvent(mobB));
        // A knife in bob's hand butchers; bob opens a gift; bob turns into a new form, not back.
        var knife = Thing();
        // The knife is in a container on bob named hand, and butchering with it credits bob.
        Sys<SharedContainerSystem>().Insert(knife, Sys<SharedContainerSystem>().EnsureContainer<ContainerSlot>(mobB, "hand"));
        Raise(plain, new BeforeBeingButcheredEvent(knife));
        var gift = Thing(typeof(ItemComponent));
        Ents.AddComponent<RandomGiftComponent>(gift).SelectedEntity = "MobWeldbot";
        Raise(gift, new UseInHandEvent(mobB));
        Raise(mobB, new PolymorphedEvent(mobB, true));
        // Turning into a new form unlocks; the change back, flagged false, adds nothing.
        Raise(mobB, new PolymorphedEvent(mobB, false));
        Assert.Equal(["BibleSmite", "Eaten", "Butcher", "GiftOpened", "PolymorphedInto"], Unlocks(b));
        Assert.Empty(Unlocks(a));
    }
}
