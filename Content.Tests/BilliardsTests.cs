/*
 * Drives a billiards table on a booted server the way a player's client would. Helpers spawn a
 * human with a connected session and a held item, raise an item-use on the table to open its
 * window, and send bound-interface messages wrapped as network events from that session. A shot is
 * played out by ticking the server until the table clears its shot end time. The tests write ball
 * positions straight into the table component to set up each position, then read the component,
 * the recorded popups, sounds and triggers to check each mode's rules.
 */
using System.Numerics;
using Content.Host;
using Content.Omu.Common.Billiards;
using Content.Omu.Shared.Billiards;
using Content.Shared.Containers.ItemSlots;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Interaction;
using Content.Shared.Item.ItemToggle.Components;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Components;
using Content.Shared.Popups;
using Content.Shared.Random.Helpers;
using Content.Shared.Trigger.Systems;
using Robust.Server.Player;
using Robust.Shared.Audio.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Network;
using Robust.Shared.Player;

namespace Content.Tests;

/// <summary>Billiards (008 rules, 006 server half) played through the table's window messages in a booted server.</summary>
public sealed class BilliardsTests : ServerTest
{
    /// <summary>
    /// Spawned in the constructor; xUnit builds a new instance for every test, so each test starts
    /// with its own freshly racked table.
    /// </summary>
    private readonly EntityUid _table;

    public BilliardsTests() => _table = Spawn("BilliardsTable");

    /// <summary>
    /// Looked up on every access, so tests always see the current state and can write its fields
    /// and ball list directly.
    /// </summary>
    private BilliardsTableComponent Table => Ents.GetComponent<BilliardsTableComponent>(_table);
    /// <summary>
    /// Messages of every popup the popup system has recorded, in order; the tests look for
    /// localisation keys with their arguments filled in.
    /// </summary>
    private List<string> Popups => Sys<SharedPopupSystem>().Shown.Select(p => p.Message).ToList();
    /// <summary>
    /// Each seat's score in seat order; in Killer it holds lives and in FewestShots the shot count,
    /// as the tests below read it.
    /// </summary>
    private List<int> Scores => Table.Players.Select(p => p.Score).ToList();

    /// <summary>
    /// The held item is kept so a test can use it again or move it out of the hand later.
    /// </summary>
    private sealed record Client(EntityUid Mob, ICommonSession Session, EntityUid Held);

    /// <summary>A human with a player attached, holding the item, beside the table.</summary>
    private Client Join(string name, string held = "BilliardsCue")
    {
        var mob = Spawn("MobHuman", 1f);
        Ents.System<MetaDataSystem>().SetEntityName(mob, name);
        // The concrete player manager is needed for Connect, JoinGame and SetAttachedEntity; a new
        // user id per call keeps the sessions apart.
        var players = (PlayerManager) Server.Dependencies.Resolve<IPlayerManager>();
        var session = players.Connect(new NetUserId(Guid.NewGuid()), name);
        players.JoinGame(session);
        players.SetAttachedEntity(session, mob);
        var item = Spawn(held);
        // The pickup result is not checked here; tests that depend on the item being held check it
        // through Use or the window.
        Sys<SharedHandsSystem>().TryPickupAnyHand(mob, item);
        return new Client(mob, session, item);
    }

    /// <summary>The player uses the held item on the table, as the interaction system raises it.</summary>
    private bool Use(Client client, EntityUid? item = null)
    {
        // The event is raised on the table alone, so range and hand checks of the interaction
        // system are not made; Handled reports whether a table system took the item.
        var ev = new InteractUsingEvent(client.Mob, item ?? client.Held, _table);
        Ents.RaiseLocalEvent(_table, ev);
        return ev.Handled;
    }

    private bool WindowOpen(Client client) => Sys<SharedUserInterfaceSystem>().IsUiOpen(_table, BilliardsUiKey.Key, client.Mob);

    /// <summary>What the player's client sends from the table's window.</summary>
    private void Send(Client client, BoundUserInterfaceMessage message)
        => Ents.Bus.RaiseNetworkEventFromSession(new BoundUIWrapMessage(Ents.GetNetEntity(_table), message, BilliardsUiKey.Key), client.Session);

    /// <summary>
    /// Opens the window first, then asks for a seat; whether a seat is granted is left to the
    /// caller, since a full table or a missing cue refuses it.
    /// </summary>
    private Client Seat(string name, string held = "BilliardsCue")
    {
        var client = Join(name, held);
        Assert.True(Use(client));
        Send(client, new BilliardsJoinMessage());
        return client;
    }

    private void Shoot(Client client, Vector2 direction, float power)
    {
        Send(client, new BilliardsShootMessage(direction, power));
        // Ticks until the table clears ShotEnd, capped at 900 ticks so a stuck shot fails the
        // assertions instead of hanging. If a shot is already running, the new message is refused
        // and the helper just waits that shot out. If the shot is refused outright, ShotEnd stays
        // null and no tick runs.
        for (var i = 0; i < 900 && Table.ShotEnd != null; i++)
            Server.Tick();
    }

    /// <summary>Seeds the table: only the listed object balls stay up, parked along the far rail.</summary>
    private void Seed(params int[] up)
    {
        // Balls 1 to 15 sit in a row at y 0.85, from x 0.3 to 1.7, each pocketed unless listed, so
        // Seed(1, 2) leaves only those two up. The list must already hold 16 entries, which the
        // map-init rack provides.
        for (var i = 1; i < 16; i++)
            Table.Balls[i] = new BilliardsBall(new Vector2(0.2f + 0.1f * i, 0.85f), !up.Contains(i));
        // Ball 0 is the cue ball, put back at the spot Dry also shoots from.
        Table.Balls[0] = new BilliardsBall(new Vector2(0.5f, 0.5f), false);
    }

    /// <summary>Lines the ball up before the corner pocket with the cue ball behind it, and shoots it in.</summary>
    private void Sink(Client client, int ball)
    {
        // The cue ball, the target and the direction (1, -1) lie on one diagonal that runs on to
        // the corner at (2, 0), so a 0.4 power shot drives the target straight in.
        Table.Balls[0] = new BilliardsBall(new Vector2(1.6f, 0.4f), false);
        Table.Balls[ball] = new BilliardsBall(new Vector2(1.8f, 0.2f), false);
        Shoot(client, new Vector2(1, -1), 0.4f);
    }

    /// <summary>Sends the cue ball alone into the corner pocket.</summary>
    private void Scratch(Client client)
    {
        // With nothing in the way, the same diagonal shot pockets the cue ball itself.
        Table.Balls[0] = new BilliardsBall(new Vector2(1.8f, 0.2f), false);
        Shoot(client, new Vector2(1, -1), 0.4f);
    }

    /// <summary>A soft shot into open table that touches nothing.</summary>
    private void Dry(Client client)
    {
        // Shooting left from (0.5, 0.5) stays clear of the row Seed parks at y 0.85, and at 0.05
        // power the ball touches nothing.
        Table.Balls[0] = new BilliardsBall(new Vector2(0.5f, 0.5f), false);
        Shoot(client, new Vector2(-1, 0), 0.05f);
    }

    /// <summary>
    /// Asserts that the mode took before seating the caller, since a refused new game would leave
    /// the old mode in place.
    /// </summary>
    private Client NewGame(BilliardsMode mode, string name = "Alice")
    {
        var client = Join(name);
        Assert.True(Use(client));
        Send(client, new BilliardsNewGameMessage(mode));
        Assert.Equal(mode, Table.Mode);
        Send(client, new BilliardsJoinMessage());
        return client;
    }

    [Fact]
    public void TableRacksItselfOnMapInitFromTickAndIds()
    {
        // The tick is read just before the spawn, so the seed rebuilt here from tick, net id and 0
        // matches the one the table racked with.
        var tick = (int) Server.Timing.CurTick.Value;
        var table = Spawn("BilliardsTable");
        var seed = SharedRandomExtensions.HashCodeCombine(tick, Ents.GetNetEntity(table).Id, 0);

        var balls = Ents.GetComponent<BilliardsTableComponent>(table).Balls;
        Assert.Equal(16, balls.Count);
        // The rack depends only on the seeded random; the class table has a different net id, so
        // its layout differs.
        Assert.Equal(BilliardsSimulation.Rack(new Random(seed)), balls);
        Assert.NotEqual(Table.Balls, balls);
    }

    [Fact]
    public void CueOrListedTipOpensTheWindowAndToggledTipsOnlyWhenOn()
    {
        // An item that is neither a cue nor a listed tip leaves the interaction unhandled and
        // opens nothing.
        var plain = Join("Plain", "ChairFoldingSteel");
        Assert.False(Use(plain));
        Assert.False(WindowOpen(plain));

        var cue = Join("Cue");
        Assert.True(Use(cue));
        Assert.True(WindowOpen(cue));

        // Listed by its parent's id.
        var mop = Join("Mop", "MopAdvanced");
        Assert.True(Use(mop));
        Assert.True(WindowOpen(mop));

        // The toy sword is refused until its item toggle is switched on.
        var sword = Join("Sword", "ToyLightsaber");
        Assert.False(Use(sword));
        Ents.GetComponent<ItemToggleComponent>(sword.Held).Activated = true;
        Assert.True(Use(sword));
        Assert.True(WindowOpen(sword));

        // Closing the window from the client.
        Send(cue, new CloseBoundInterfaceMessage());
        Assert.False(WindowOpen(cue));

        // A table without the window in its UserInterface opens none.
        Ents.RemoveComponent<UserInterfaceComponent>(_table);
        Assert.True(Use(cue));
        Assert.False(WindowOpen(cue));
    }

    [Fact]
    public void BallSlotTakesOnlyTheCueBallOrListedBallsAndNeverDuringAShot()
    {
        var slots = Sys<ItemSlotsSystem>();
        var player = Join("Alice");
        Assert.True(Use(player));

        // Items that are not balls are refused, and the slot stays empty.
        Assert.False(Use(player, Spawn("ChairFoldingSteel")));
        Assert.Null(slots.GetItemOrNull(_table, "ball"));

        var cueBall = Spawn("BilliardsCueBall");
        Assert.True(Use(player, cueBall));
        Assert.Equal(cueBall, slots.GetItemOrNull(_table, "ball"));
        // The cue ball comes out again so the slot is free for the checks that follow.
        Assert.True(slots.TryEject(_table, "ball", player.Mob, out _));

        // Sent without the ticking helper, so the shot is still running for the next checks.
        Send(player, new BilliardsShootMessage(new Vector2(1, 0), 0.5f));
        Assert.NotNull(Table.ShotEnd);
        // While ShotEnd is set, the slot takes nothing, not even a listed ball.
        Assert.False(Use(player, Spawn("BilliardsCube")));
        Assert.Null(slots.GetItemOrNull(_table, "ball"));

        // This shot is refused because one is running, so Shoot only ticks the first one out.
        Shoot(player, Vector2.UnitX, 0.5f);
        var cube = Spawn("BilliardsCube");
        Assert.True(Use(player, cube));
        Send(player, new BilliardsShootMessage(new Vector2(1, 0), 0.5f));
        // Once a new shot runs, the slot also refuses to give up its ball.
        Assert.False(slots.TryEject(_table, "ball", player.Mob, out _));
        Assert.Equal(cube, slots.GetItemOrNull(_table, "ball"));
    }

    [Fact]
    public void AimPlaceAndShootAndTheServerResolvesTheShot()
    {
        // Freeplay, the table's rest state: anyone with a cue may shoot.
        var player = Join("Alice");
        Assert.True(Use(player));

        // The aim is normalised and clamped: direction (0, 2) becomes unit Y, and power 3 is cut
        // to 1.
        Send(player, new BilliardsAimMessage(new Vector2(0, 2), 3f));
        Assert.Equal(player.Mob, Table.Aimer);
        Assert.Equal(Vector2.UnitY, Table.AimDirection);
        Assert.Equal(1f, Table.AimPower);
        // Closing the window clears the aimer, so the window is opened again before placing.
        Send(player, new CloseBoundInterfaceMessage());
        Assert.Null(Table.Aimer);
        Assert.True(Use(player));

        // Ball in hand: a spot in a pocket is refused, a clear one taken.
        Assert.True(Table.BallInHand);
        // Freeplay starts with ball in hand; (0.01, 0.01) lies in a pocket, so the cue ball stays
        // where it was.
        var start = Table.Balls[0].Position;
        Send(player, new BilliardsPlaceCueMessage(new Vector2(0.01f, 0.01f)));
        Assert.Equal(start, Table.Balls[0].Position);
        Send(player, new BilliardsPlaceCueMessage(new Vector2(0.4f, 0.5f)));
        Assert.Equal(new Vector2(0.4f, 0.5f), Table.Balls[0].Position);

        // A 0.02 power shot starts nothing.
        Send(player, new BilliardsShootMessage(Vector2.UnitX, 0.02f));
        Assert.Null(Table.ShotEnd);

        var before = Table.Balls.ToList();
        // Power becomes speed at five to one here: 0.6 gives a velocity of 3 along X, and taking
        // the shot ends ball in hand.
        Send(player, new BilliardsShootMessage(Vector2.UnitX, 0.6f));
        Assert.Equal(Vector2.UnitX * 3f, Table.ShotVelocity);
        Assert.False(Table.BallInHand);
        // Replaying the same start and velocity in a local simulation gives the same run time. So
        // ShotEnd is set from the whole simulated shot when it starts, and the result is only
        // written once that time passes.
        var simulation = new BilliardsSimulation(before, Table.ShotVelocity);
        simulation.Finish();
        Assert.Equal(TimeSpan.FromSeconds(simulation.Elapsed), Table.ShotEnd - Table.ShotStart);
        Assert.Contains(Sys<SharedAudioSystem>().Played, p => p.Source == _table && p.Sound == Table.StrikeSound);

        // Refused as a second shot; the helper ticks until the first ends, after which the balls
        // match the simulation exactly.
        Shoot(player, Vector2.UnitX, 0.6f);
        Assert.Null(Table.ShotEnd);
        Assert.Equal(Enumerable.Range(0, 16).Select(i => new BilliardsBall(simulation.Positions[i], simulation.Pocketed[i])), Table.Balls);

        // A scratch respots the cue ball, gives ball in hand and sets off a timed ball in the slot.
        var cube = Spawn("BilliardsCube");
        Assert.True(Use(player, cube));
        // The player is moved to (2, 1) on the table's parent so the spot where the cube lands can
        // be checked.
        Ents.System<SharedTransformSystem>().SetCoordinates(player.Mob, new EntityCoordinates(Transform(_table).ParentUid, new Vector2(2f, 1f)));
        // Seed with nothing listed pockets every object ball, leaving the cue ball alone for
        // Scratch.
        Seed();
        Scratch(player);
        Assert.True(Table.BallInHand);
        // The scratched cue ball comes back on the table at the head spot.
        Assert.Equal(new BilliardsBall(BilliardsSimulation.HeadSpot, false), Table.Balls[0]);
        Assert.Null(Sys<ItemSlotsSystem>().GetItemOrNull(_table, "ball"));
        // The cube leaves the slot at the player's position and is triggered under the timer key
        // with the player as user.
        Assert.Equal(new Vector2(2f, 1f), Transform(cube).LocalPosition);
        Assert.Contains((cube, (EntityUid?) player.Mob, "timer"), Sys<TriggerSystem>().Triggered);
        Assert.Contains("billiards-popup-scratch-anyone", Popups);
    }

    private TransformComponent Transform(EntityUid uid) => Ents.GetComponent<TransformComponent>(uid);

    [Fact]
    public void CasualGoesToTheHighestScoreWhenTheTableIsCleared()
    {
        var alice = NewGame(BilliardsMode.Casual);
        var bob = Seat("Bob");
        // A new game with two seats waits for a break.
        Assert.True(Table.AwaitingBreak);
        Seed(1, 2, 3);

        // The break scatters aim and power a little.
        Table.Balls[0] = new BilliardsBall(new Vector2(1.6f, 0.4f), false);
        Table.Balls[1] = new BilliardsBall(new Vector2(1.8f, 0.2f), false);
        Send(alice, new BilliardsShootMessage(new Vector2(1, -1), 0.4f));
        // Power 0.4 along (1, -1) would give speed 2 exactly. The break must differ from that, yet
        // stay within 4 percent in speed and 0.41 degrees in direction.
        var straight = Vector2.Normalize(new Vector2(1, -1)) * 2f;
        Assert.NotEqual(straight, Table.ShotVelocity);
        Assert.InRange(Table.ShotVelocity.Length(), 1.92f, 2.08f);
        Assert.InRange(Vector2.Dot(Vector2.Normalize(Table.ShotVelocity), Vector2.Normalize(straight)), MathF.Cos(0.41f * MathF.PI / 180f), 1f);
        // Waits out the break; the scatter is small enough that ball 1 still drops.
        Shoot(alice, new Vector2(1, -1), 0.4f);
        Assert.True(Table.Balls[1].Pocketed);

        // In Casual each pocketed ball scores one, and the turn passes even after a pot.
        Assert.Equal([1, 0], Scores);
        Assert.Equal(1, Table.Turn);
        Dry(bob);
        Assert.Equal(0, Table.Turn);
        Sink(alice, 2);
        Sink(bob, 3);

        // Clearing the last ball ends the game, and seat 0 wins with 2 against 1.
        Assert.Equal([2, 1], Scores);
        Assert.True(Table.Finished);
        Assert.Equal(0, Table.Winner);
        Assert.Contains("billiards-finish-casual (player: Alice, score: 2)", Popups);
    }

    [Fact]
    public void SolidsStripesGivesGroupsOnTheFirstPocketAndTheEightWinsOnlyAfterTheGroup()
    {
        var alice = NewGame(BilliardsMode.SolidsStripes);
        var bob = Seat("Bob");
        // Two stripes, one solid and the eight are left up.
        Seed(1, 8, 9, 10);

        // Pocketing stripe 9 first gives the shooter stripes and the other seat solids, and the
        // shooter keeps the turn.
        Sink(alice, 9);
        Assert.Equal(1, Table.SolidsPlayer);
        Assert.Contains("billiards-popup-stripes (player: Alice)", Popups);
        Assert.Equal(0, Table.Turn);

        // The eight before the group is down loses.
        Sink(alice, 8);
        Assert.True(Table.Finished);
        Assert.Equal(1, Table.Winner);
        Assert.Contains("billiards-popup-early-eight (player: Alice)", Popups);
        Assert.Contains("billiards-finish-rack (player: Bob)", Popups);

        // A second game: the eight on the break is spotted, then Bob clears his solids and the eight.
        Send(alice, new BilliardsNewGameMessage(BilliardsMode.SolidsStripes));
        Assert.False(Table.Finished);
        Seed(1, 8, 9);
        Sink(alice, 8);
        Assert.False(Table.Balls[8].Pocketed);
        Assert.Contains("billiards-popup-eight-spotted", Popups);
        Assert.Equal(1, Table.Turn);
        Sink(bob, 1);
        Assert.Equal(1, Table.SolidsPlayer);
        // Scores count the group's balls off the table, seeded ones included: all of solids 1 to 7
        // down gives 7, and stripes with only 9 up give 6.
        Assert.Equal([6, 7], Scores);
        Sink(bob, 8);
        Assert.Equal(1, Table.Winner);
    }

    [Fact]
    public void KillerTakesLivesRacksAgainOnAClearedTableAndEndsWithOneLeft()
    {
        // Lives are set before the new game, so each seat starts with two, shown in Scores.
        Table.KillerLives = 2;
        var alice = NewGame(BilliardsMode.Killer);
        var bob = Seat("Bob");
        Assert.Equal([2, 2], Scores);
        Seed(1);

        // A dry break costs nothing; a cleared table is racked again for a new break.
        Dry(alice);
        Assert.Equal([2, 2], Scores);
        // Pocketing the last ball racks all 16 again and waits for a new break.
        Sink(bob, 1);
        Assert.Equal(16, Table.Balls.Count(b => !b.Pocketed));
        Assert.True(Table.AwaitingBreak);
        Assert.Contains("billiards-popup-rerack", Popups);

        // A scratch on the break still costs a life, and so does a dry shot after it.
        Seed(2, 3);
        // A scratch on the break costs a life, then a dry shot by each seat costs one more. The
        // game ends when a single seat still has lives.
        Scratch(alice);
        Assert.Equal([1, 2], Scores);
        Dry(bob);
        Assert.Equal([1, 1], Scores);
        Dry(alice);
        Assert.Equal([0, 1], Scores);
        Assert.True(Table.Finished);
        Assert.Equal(1, Table.Winner);
        Assert.Contains("billiards-finish-killer (player: Bob)", Popups);
    }

    [Fact]
    public void FewestShotsCountsShotsToClearAndAScratchEndsWithNoWinner()
    {
        var alice = NewGame(BilliardsMode.FewestShots);
        Seed(1, 2);
        // A dry shot still counts, so one miss and two pots give a score of 3.
        Dry(alice);
        Sink(alice, 1);
        Sink(alice, 2);
        Assert.Equal([3], Scores);
        Assert.Equal(0, Table.Winner);
        Assert.Contains("billiards-finish-cleared (shots: 3)", Popups);

        // A new game resets the count to 0; a scratch then ends it with Winner -1, with no seat
        // winning.
        Send(alice, new BilliardsNewGameMessage(BilliardsMode.FewestShots));
        Assert.Equal([0], Scores);
        Scratch(alice);
        Assert.True(Table.Finished);
        Assert.Equal(-1, Table.Winner);
        Assert.Contains("billiards-finish-scratched", Popups);
    }

    [Fact]
    public void TimeAttackHasNoSeatsAndAnyoneWithACueShoots()
    {
        var alice = NewGame(BilliardsMode.TimeAttack);
        // The join sent inside NewGame gives no seat in this mode, yet the seatless player may
        // still shoot.
        Assert.Empty(Table.Players);
        Seed(1, 2);
        Sink(alice, 1);
        Scratch(alice);
        // Both shots count. The scratch gives ball in hand, and with ball 2 still up the game goes
        // on.
        Assert.Equal(2, Table.Shots);
        Assert.True(Table.BallInHand);
        Assert.False(Table.Finished);
        Assert.Contains("billiards-popup-scratch-anyone", Popups);
    }

    [Fact]
    public void RefusesWithoutACueInASeatTakenWhileAShotRunsAndForFreeplay()
    {
        var alice = NewGame(BilliardsMode.SolidsStripes);
        var bob = Seat("Bob");

        // Seats taken.
        var carol = Seat("Carol");
        // The third player's Use is still handled, but with both seats taken its seat request is
        // refused.
        Assert.Equal(2, Table.Players.Count);

        // No cue held.
        Ents.System<SharedTransformSystem>().SetCoordinates(carol.Held, Transform(_table).Coordinates);
        Send(carol, new BilliardsNewGameMessage(BilliardsMode.Casual));
        Assert.Equal(BilliardsMode.SolidsStripes, Table.Mode);
        Send(bob, new BilliardsLeaveMessage());
        Send(carol, new BilliardsJoinMessage());
        Assert.Single(Table.Players);

        // Freeplay is never racked as a new game.
        Send(alice, new BilliardsNewGameMessage(BilliardsMode.Freeplay));
        Assert.Equal(BilliardsMode.SolidsStripes, Table.Mode);

        // While a shot runs: no second shot, no leaving, no new game.
        Send(bob, new BilliardsJoinMessage());
        // A shot starts. The repeat shot, the leave and the new game sent while it runs leave the
        // shot count, end time, seats and mode unchanged.
        Send(alice, new BilliardsShootMessage(Vector2.UnitX, 0.5f));
        var end = Table.ShotEnd;
        Assert.NotNull(end);
        Send(alice, new BilliardsShootMessage(Vector2.UnitX, 0.5f));
        Send(alice, new BilliardsLeaveMessage());
        Send(alice, new BilliardsNewGameMessage(BilliardsMode.Casual));
        Assert.Equal(1, Table.Shots);
        Assert.Equal(end, Table.ShotEnd);
        Assert.Equal(2, Table.Players.Count);
        Assert.Equal(BilliardsMode.SolidsStripes, Table.Mode);
    }

    [Fact]
    public void LeavingShiftsSeatsAndAnAbsentTurnHolderIsSkipped()
    {
        // The solids player leaving hands solids to the empty seat; the stripes player keeps stripes.
        var alice = NewGame(BilliardsMode.SolidsStripes);
        var bob = Seat("Bob");
        Seed(1, 2, 9, 10);
        Sink(alice, 1);
        Assert.Equal(0, Table.SolidsPlayer);
        // When seat 0 leaves, the others move up: the stripes player now sits in seat 0, and
        // solids points at the empty seat 1.
        Send(alice, new BilliardsLeaveMessage());
        Assert.Equal(1, Table.SolidsPlayer);
        Sink(bob, 9);
        // With 10 still up, stripes 9 and 11 to 15 are down, making 6; the shooter keeps the turn.
        Assert.Equal([6], Scores);
        Assert.Equal(0, Table.Turn);
        // The newcomer takes seat 1 and with it solids: 1 and 3 to 7 are down, making 6, while
        // stripes reach 7.
        var carol = Seat("Carol");
        Sink(bob, 10);
        Assert.Equal([7, 6], Scores);

        // Skips: not while the turn holder is present; then when away, SSD or incapacitated.
        Send(carol, new BilliardsSkipMessage());
        Assert.Equal(0, Table.Turn);
        // Ten units from the table, the turn holder counts as away, so the skip passes the turn.
        Ents.System<SharedTransformSystem>().SetCoordinates(bob.Mob, new EntityCoordinates(Transform(_table).ParentUid, new Vector2(10f, 0f)));
        Send(carol, new BilliardsSkipMessage());
        Assert.Equal(1, Table.Turn);

        var players = (PlayerManager) Server.Dependencies.Resolve<IPlayerManager>();
        Ents.System<SharedTransformSystem>().SetCoordinates(bob.Mob, new EntityCoordinates(Transform(_table).ParentUid, new Vector2(1f, 0f)));
        // A disconnected session leaves its body without a connected player, which also lets the
        // skip through.
        players.Disconnect(carol.Session);
        Send(bob, new BilliardsSkipMessage());
        Assert.Equal(0, Table.Turn);

        // A new session attached to the same body makes that player present again, so its skip is
        // refused while the turn holder is near and conscious.
        carol = carol with { Session = players.Connect(new NetUserId(Guid.NewGuid()), "Carol") };
        players.SetAttachedEntity(carol.Session, carol.Mob);
        Send(carol, new BilliardsSkipMessage());
        Assert.Equal(0, Table.Turn);
        // A critical mob state counts as incapacitated, so the skip goes through.
        Ents.GetComponent<MobStateComponent>(bob.Mob).CurrentState = MobState.Critical;
        Send(carol, new BilliardsSkipMessage());
        Assert.Equal(1, Table.Turn);
    }
}
