/*
 * Boots a server on the SecretDoublePlus preset with a one-second floor before the first event,
 * then drives the game director through the ticker, the console and the entity manager. The
 * helpers find the single director, list every game rule entity with its prototype id and started
 * flag, join fake players, and capture the console output of a single command. The tests cover the
 * player-scaled starting budget and the scaling of the primary antag, event picking with skip
 * chance and metrics, roundstart selection against incompatible modes and lone-run rules, the
 * per-second chaos factors, and the chaos console commands with their permissions. Metric values
 * are always compared against readings taken before the test acts.
 */
using Content.Host;
using Content.Omu.Server.StationEvents.SecretDoublePlus;
using Content.Server.Administration.Logs;
using Content.Server.Administration.Managers;
using Content.Server.Antag.Components;
using Content.Server.Chat.Managers;
using Content.Server.GameTicking;
using Content.Velrivo.Server.StationEvents.Components;
using Content.Shared.Administration;
using Content.Shared.GameTicking.Components;
using Content.Shared.EntityTable.EntitySelectors;
using Content.Shared.Ghost;
using Content.Shared.Humanoid;
using Content.Shared.Mind;
using Content.Shared.Roles.Components;
using Robust.Server.Player;
using Robust.Shared.GameObjects;
using Robust.Shared.Network;
using Robust.Shared.Player;

namespace Content.Tests;

/// <summary>The SecretDoublePlus game director (006), started with the server by its preset.</summary>
public sealed class SecretDoublePlusTests() : ServerTest("--cvar", "game.defaultpreset=SecretDoublePlus", "--cvar", "gamedirector.minimum_time_until_first_event=1")
{
    private GameTicker Ticker => Server.Systems.GetEntitySystem<GameTicker>();
    private PlayerManager Players => (PlayerManager) Server.Dependencies.Resolve<IPlayerManager>();
    /// <summary>
    /// The casts reach the test host's own implementations, which keep announcements and log
    /// entries in plain lists that the tests search.
    /// </summary>
    private List<string> Announcements => ((ChatManager) Server.Dependencies.Resolve<IChatManager>()).AdminAnnouncements;
    private List<AdminLogEntry> Logs => ((AdminLogManager) Server.Dependencies.Resolve<IAdminLogManager>()).Entries;

    /// <summary>
    /// Fails the test when no director entity exists; if several exist, whichever the query yields
    /// first is returned.
    /// </summary>
    private SecretDoublePlusComponent Director()
    {
        var query = Ents.EntityQueryEnumerator<SecretDoublePlusComponent>();
        Assert.True(query.MoveNext(out var director));
        return director;
    }

    /// <summary>The rules of the round by prototype, with whether each has started.</summary>
    private List<(string Id, bool Active, EntityUid Uid)> Rules()
    {
        var rules = new List<(string, bool, EntityUid)>();
        var query = Ents.EntityQueryEnumerator<GameRuleComponent>();
        // Rule entities are read through their prototype with !, so a rule entity spawned without
        // a prototype would throw here.
        while (query.MoveNext(out var uid, out _))
            rules.Add((Ents.GetComponent<MetaDataComponent>(uid).EntityPrototype!.ID, Ents.HasComponent<ActiveGameRuleComponent>(uid), uid));
        return rules;
    }

    private ICommonSession Join(string name)
    {
        // Each call gets a fresh random user id, so every join is a separate session even if a
        // name repeats.
        var session = Players.Connect(new NetUserId(Guid.NewGuid()), name);
        Players.JoinGame(session);
        return session;
    }

    private string Run(string command, ICommonSession? player = null)
    {
        // Console output only grows, so only the lines this command adds are joined. An empty
        // string means the command printed nothing.
        var before = Server.Console.Output.Count;
        Server.Console.ExecuteCommand(player, command);
        return string.Join("\n", Server.Console.Output.Skip(before).Select(o => o.Text));
    }

    [Fact]
    public void RoundStartBudgetsByPlayersAndStartsAPrimaryAntagRuleScaledToIt()
    {
        // Thirty players set the budget that the log line below reports.
        for (var i = 0; i < 30; i++)
            Join($"player{i}");
        Ticker.RestartRound();
        Ticker.StartRound();

        // Takes the latest matching log entry, so entries from earlier rounds on the same server
        // are passed over.
        var initial = Logs.Select(l => l.Message).Last(m => m.StartsWith("Initial chaos score: "));
        Assert.EndsWith("(based on 30 total players)", initial);
        // The fourth space-separated word is the number. "Initial chaos score: -45 (based…" splits
        // into Initial, chaos, score:, -45, ….
        var start = float.Parse(initial.Split(' ')[3]);
        // A negative score is the budget the round may spend, here 30 to 60.
        Assert.InRange(start, -60f, -30f);
        Assert.Contains("SecretDoublePlus " + initial, Announcements);

        // Every primary overshoots a budget of 30 to 60 (3 traitors at 20, 3 operatives at 40), so its antag
        // counts are scaled by the share of it that the budget covers.
        var primary = Rules().First(r => r.Id is "Traitor" or "Nukeops");
        Assert.True(primary.Active);
        // The largest antag count and the chaos cost of each primary, as this test expects them.
        var (max, chaos) = primary.Id == "Traitor" ? (8, 60f) : (5, 120f);
        // Worked example with start −45: Traitor gives round(8 × 45 / 60) = round(6) = 6; Nukeops
        // gives round(5 × 45 / 120) = round(1.875) = 2.
        Assert.Equal((int) MathF.Round(max * -start / chaos), Ents.GetComponent<AntagSelectionComponent>(primary.Uid).Definitions[0].Max);
        // Starting the primary adds its chaos, so the score has climbed above the starting budget.
        Assert.True(Director().ChaosScore > start);
    }

    [Fact]
    public void DirectorTickedThroughAnIntervalPicksAndStartsAnEventAndSetsItsMetrics()
    {
        var director = Director();
        director.ChaosScore = -50f;
        // Equal minimum and maximum pin the interval to exactly 2 s, and a skip chance of 1 skips
        // whatever comes due first.
        director.EventIntervalMin = director.EventIntervalMax = TimeSpan.FromSeconds(2);
        director.MidRoundSkipChance = 1f;
        director.IgnoreTimings = true;
        // Only the lights-out events are offered, so the other station events of the data can't be picked.
        Ents.AddComponent(director.Owner, new SelectedGameRulesComponent
        {
            ScheduledGameRules = new AllSelector { Children = [new EntSelector { Id = "LightsOutMinor" }, new EntSelector { Id = "LightsOutMajor" }] },
        });
        // Counters read now; the asserts below check the increase from these values.
        var selected = SecretDoublePlusMetrics.EventSelected.WithLabels("LightsOutMinor").Value;
        var skipped = SecretDoublePlusMetrics.SkippedEvents.Value;

        // The first tick schedules the first event a second later; that one is skipped.
        Ticks(40);
        Assert.Equal(skipped + 1, SecretDoublePlusMetrics.SkippedEvents.Value);
        Assert.DoesNotContain(Rules(), r => r.Id.StartsWith("LightsOut"));

        // Two seconds on, the next one is picked; the major one needs 10 players.
        director.MidRoundSkipChance = 0f;
        // Another 62 ticks carry the clock past that two-second interval, so exactly one more pick
        // happens.
        Ticks(62);

        var events = Rules().Where(r => r.Id.StartsWith("LightsOut")).ToList();
        Assert.Equal(("LightsOutMinor", true), events.Select(r => (r.Id, r.Active)).Single());
        // The score going from −50 to −35 means the minor event added 15.
        Assert.Equal(-35f, director.ChaosScore);
        Assert.Equal(selected + 1, SecretDoublePlusMetrics.EventSelected.WithLabels("LightsOutMinor").Value);
        // The chaos gauge mirrors the director's score.
        Assert.Equal(-35, SecretDoublePlusMetrics.ChaosScore.Value);

        Ticker.RestartRound();
        // Restarting the round resets the gauge to zero.
        Assert.Equal(0, SecretDoublePlusMetrics.ChaosScore.Value);
    }

    [Fact]
    public void RoundstartSelectionDropsIncompatibleRulesAndEndsAtALoneRunRule()
    {
        // Costs of 5 keep both primaries well inside a 30-player budget. Thief outweighs Traitor
        // 100 to 1 in the secondaries, so Traitor showing up as the secondary below depends on
        // Thief being dropped as incompatible with CheapPrimary.
        Server.Prototypes.LoadString("""
            - type: entity
              id: CheapPrimary
              components:
              - type: GameRule
                chaosScore: 5
            - type: entity
              id: CheapLoneRun
              components:
              - type: GameRule
                chaosScore: 5
              - type: Tag
                tags: [LoneRunRule]
            - type: incompatibleGameModes
              id: CheapPrimary
              modes: [Thief]
            - type: weightedRandom
              id: CheapPrimaries
              weights: {CheapPrimary: 1}
            - type: weightedRandom
              id: CheapLoneRuns
              weights: {CheapLoneRun: 1}
            - type: weightedRandom
              id: Secondaries
              weights: {Thief: 100, Traitor: 1}
            - type: entity
              id: CheapDirector
              components:
              - type: GameRule
              - type: SecretDoublePlus
                primaryAntagsWeightTable: CheapPrimaries
                roundStartAntagsWeightTable: Secondaries
            - type: entity
              id: CheapLoneDirector
              components:
              - type: GameRule
              - type: SecretDoublePlus
                primaryAntagsWeightTable: CheapLoneRuns
                roundStartAntagsWeightTable: Secondaries
            """);
        Ticker.RestartRound();
        for (var i = 0; i < 30; i++)
            Join($"player{i}");
        // With no preset, the round starts without a director, so the only rules present are the
        // ones added below.
        Ticker.Preset = null;
        Ticker.StartRound();

        Ticker.AddGameRule("CheapDirector");
        // The ids are sorted, so the check ignores the order in which the rules were added.
        Assert.Equal(["CheapDirector", "CheapPrimary", "Traitor"], Rules().Select(r => r.Id).Order());

        Ticker.RestartRound();
        Ticker.StartRound();
        Ticker.AddGameRule("CheapLoneDirector");
        // A primary tagged LoneRunRule ends selection, so no secondary joins it.
        Assert.Equal(["CheapLoneDirector", "CheapLoneRun"], Rules().Select(r => r.Id).Order());
        // The lone-run rule cost only 5, so part of the budget is left unspent.
        Assert.True(Director().ChaosScore < 0);
    }

    [Fact]
    public void ChaosFactorsCountLivingAndDeadPlayersLivingAntagsAndPendingRules()
    {
        // A rule that costs 1200 and is delayed by an hour stays pending for the whole test, which
        // feeds the pending-rule factor.
        Server.Prototypes.LoadString("""
            - type: entity
              id: PendingTraitor
              components:
              - type: GameRule
                chaosScore: 1200
              - type: DelayedStartRule
                delay: 1h
              - type: AntagSelection
            """);
        Ticker.AddGameRule("PendingTraitor");
        // Joins a player and attaches them to a bare entity, which the test then marks as living,
        // antag or ghost.
        EntityUid Attach(string name)
        {
            var mob = Ents.Spawn();
            Players.SetAttachedEntity(Join(name), mob);
            return mob;
        }

        // Alice and Bob count as living humanoids, and Carol as a ghost who can still return to
        // her body.
        Ents.AddComponent<HumanoidAppearanceComponent>(Attach("alice"));
        var antag = Attach("bob");
        Ents.AddComponent<HumanoidAppearanceComponent>(antag);
        Ents.AddComponent<GhostComponent>(Attach("carol")).CanReturnToBody = true;
        // A mind that owns Bob's body and holds a Traitor antag role makes Bob a living antag.
        var mind = Ents.Spawn();
        Ents.AddComponent<MindComponent>(mind).OwnedEntity = antag;
        var role = Ents.AddComponent<JobRoleComponent>(mind);
        (role.Antag, role.AntagPrototype) = (true, "Traitor");

        double Chaos(string factor, string sign) => SecretDoublePlusMetrics.ChaosFactor.WithLabels(factor, sign).Value;
        var before = new[] { Chaos("LivingPlayersFactor", "negative"), Chaos("DeadPlayersFactor", "positive"),
            Chaos("AntagAmbientFactor", "positive"), Chaos("PendingRuleFactor", "positive") };
        // Set to zero before ticking; the rates checked below are measured with it at zero.
        Director().SpeedRamping = 0f;
        Ticks(331);

        // Per second over 11 s: two living players at -0.005 and a ghost at 0.01; every 5 s, a traitor at 0.02 and
        // 1200 pending over 1200 s.
        Assert.Equal(0.11, Chaos("LivingPlayersFactor", "negative") - before[0], 0.005);
        Assert.Equal(0.11, Chaos("DeadPlayersFactor", "positive") - before[1], 0.005);
        // Two 5 s steps fit into 11 s. The traitor gives 0.02 × 5 × 2 = 0.2, and the pending rule
        // gives 1200 / 1200 s × 5 × 2 = 10.
        Assert.Equal(0.2, Chaos("AntagAmbientFactor", "positive") - before[2], 0.01);
        Assert.Equal(10, Chaos("PendingRuleFactor", "positive") - before[3], 0.5);
    }

    [Fact]
    public void ChaosCommandsQueueOnTheDirectorAndPrintTheScore()
    {
        // addchaos prints nothing and only queues the change; the score stays at zero until the
        // next tick applies it.
        Assert.Equal("", Run("addchaos 5"));
        Assert.Equal(0f, Director().ChaosScore, 0f);
        Ticks(1);
        // After one tick the queued 5 has been applied to 0.
        Assert.Equal("Current secret double plus chaos score: 5", Run("getchaos"));
        Assert.Contains(Logs, l => l.Message == "Server added 5 chaos score");
        Assert.Contains("SecretDoublePlus Server added 5 chaos score", Announcements);

        // Queued in order: a set drops the add before it.
        Run("addchaos 3");
        Run("setchaos -20");
        Ticks(1);
        Assert.Equal(-20f, Director().ChaosScore);

        // Bad argument counts and unparseable values are reported as output, not thrown.
        Assert.Equal("Incorrect number of arguments, pass one value", Run("addchaos"));
        Assert.Equal("Incorrect number of arguments, pass one value", Run("setchaos 1 2"));
        Assert.Equal("Unparseable chaos value", Run("setchaos lots"));

        var player = Join("alice");
        // A player without admin flags is refused, and the Fun flag alone lets the same command
        // through.
        Assert.Equal("You do not have permission to execute 'addchaos'.", Run("addchaos 1", player));
        Server.Dependencies.Resolve<IAdminManager>().SetAdminFlags(player, AdminFlags.Fun);
        Run("addchaos 1", player);
        // Player commands are logged under the player's name, while console ones are logged as
        // Server.
        Assert.Contains(Logs, l => l.Message == "alice added 1 chaos score");

        Ticker.RestartRound();
        // After the restart no round has started again, so getchaos finds no director.
        Assert.Equal("SecretDoublePlus component not found", Run("getchaos"));
    }
}
