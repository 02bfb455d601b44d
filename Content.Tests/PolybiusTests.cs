/*
 * Tests the Polybius arcade cabinet, the curse status effect it applies, the components the curse
 * grants, and the station event that delivers or places the cabinet. Everything runs in a server
 * booted by the ServerTest base. Time moves only by ticking: Seconds turns seconds into ticks at
 * 30 a second plus one, so a deadline is passed, not merely reached. Most tests set a component's
 * next-time field to Now, tick once, then inspect the popups, sounds, emotes, status effects and
 * components the systems recorded. The event tests build a small station grid, place entities on
 * its tiles, start the rule and check where cabinets end up.
 */
using System.Numerics;
using Content.Host;
using Content.Omu.Server.Arcade;
using Content.Omu.Server.StationEvents.Components;
using Content.Omu.Shared.Arcade;
using Content.Server._Impstation.Thaven;
using Content.Server.Arcade.SpaceVillain;
using Content.Server.Cargo.Components;
using Content.Server.Chat.Systems;
using Content.Server.Construction;
using Content.Server.GameTicking;
using Content.Server.Power.Components;
using Content.Server.Radio.EntitySystems;
using Content.Server.Silicons.Laws;
using Content.Shared._EinsteinEngines.Silicon.Components;
using Content.Shared._Impstation.Thaven.Components;
using Content.Shared.Bed.Sleep;
using Content.Shared.Chat;
using Content.Shared.CombatMode;
using Content.Shared.Humanoid;
using Content.Shared.Maps;
using Content.Shared.Movement.Components;
using Content.Shared.Popups;
using Content.Shared.Silicons.Borgs.Components;
using Content.Shared.Silicons.Laws.Components;
using Content.Shared.Station.Components;
using Content.Shared.StatusEffectNew;
using Content.Shared.Stunnable;
using Content.Shared.Traits.Assorted;
using Content.Shared.UserInterface;
using Content.Velrivo.Shared.Sandevistan;
using Robust.Server.Player;
using Robust.Shared.Audio.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Network;
using Robust.Shared.Physics.Components;
using Robust.Shared.Prototypes;

namespace Content.Tests;

/// <summary>The Polybius cabinet, its curse and its station event (006 Arcade and PolybiusRule), in a booted server.</summary>
public sealed class PolybiusTests : ServerTest
{
    /// <summary>
    /// This is the prototype id of the curse status effect.
    /// </summary>
    private const string Curse = "StatusEffectPolybius";

    private TimeSpan Now => Server.Timing.CurTime;
    /// <summary>
    /// Each recorded popup carries its message, source and recipients, which the tests match on.
    /// </summary>
    private List<Popup> Popups => Sys<SharedPopupSystem>().Shown;

    /// <summary>
    /// For example, Seconds(1) runs 31 ticks. The extra tick makes sure the time checked has gone
    /// past the end, not landed on it.
    /// </summary>
    private void Seconds(double seconds) => Ticks((int) Math.Ceiling(seconds * 30) + 1);

    /// <summary>Curses the entity as the cabinet's status effect does, and returns the effect's entity.</summary>
    private EntityUid Cursed(EntityUid uid, double seconds = 600)
    {
        // The default of 600 seconds outlasts every test that does not choose its own duration.
        var effects = Sys<StatusEffectsSystem>();
        Assert.True(effects.TrySetStatusEffectDuration(uid, Curse, TimeSpan.FromSeconds(seconds)));
        Assert.True(effects.TryGetTime(uid, Curse, out var time));
        // The effect's entity is returned because the status effect events are raised on it, as
        // the re-apply test does by hand.
        return time.EffectEnt;
    }

    private string Say(EntityUid speaker, string message)
    {
        // The speaker's handlers may rewrite Message, and Say returns whatever text is left after
        // them.
        var ev = new TransformSpeechEvent(speaker, message);
        Ents.RaiseLocalEvent(speaker, ev);
        return ev.Message;
    }

    [Fact]
    public void OpeningTheCabinetCursesTheUser()
    {
        var cabinet = Spawn("PolybiusArcade");
        var user = Spawn("MobHuman", 1f);
        // Opening is simulated by raising the after-open event on the cabinet. The curse then runs
        // 20 minutes from now, and the forgotten component is already in place, so the name is
        // removed from the very next line.
        Ents.RaiseLocalEvent(cabinet, new AfterActivatableUIOpenEvent(user, user));

        Assert.True(Sys<StatusEffectsSystem>().TryGetTime(user, Curse, out var time));
        Assert.Equal(Now + TimeSpan.FromMinutes(20), time.EndEffectTime);
        Assert.True(Ents.HasComponent<PolybiusForgottenComponent>(user));
        Assert.DoesNotContain("polybius", Say(user, "polybius"), StringComparison.OrdinalIgnoreCase);
    }

    [Fact]
    public void PlayShowsAPrivatePopupAndClosesTheWindow()
    {
        var cabinet = Spawn("PolybiusArcade");
        var mob = Spawn("MobHuman", 1f);
        var players = (PlayerManager) Server.Dependencies.Resolve<IPlayerManager>();
        var session = players.Connect(new NetUserId(Guid.NewGuid()), "player");
        players.JoinGame(session);
        players.SetAttachedEntity(session, mob);
        var ui = Sys<SharedUserInterfaceSystem>();
        Assert.True(ui.TryOpenUi(cabinet, PolybiusArcadeUiKey.Key, mob));

        // The Play message arrives as if from the client's window. The server closes that window
        // and shows the popup to the mob alone.
        Ents.Bus.RaiseNetworkEventFromSession(
            new BoundUIWrapMessage(Ents.GetNetEntity(cabinet), new PolybiusArcadePlayMessage(), PolybiusArcadeUiKey.Key), session);

        Assert.False(ui.IsUiOpen(cabinet, PolybiusArcadeUiKey.Key, mob));
        var popup = Assert.Single(Popups, p => p.Message == "polybius-arcade-play-popup");
        Assert.Equal([mob], popup.Recipients);
    }

    [Fact]
    public void TheCabinetSpiralsForFourSecondsAfterItSpeaks()
    {
        var cabinet = Spawn("PolybiusArcade");
        // Speaking starts the spiral. Seconds(3.8) is 115 ticks, so the spiral is still on at
        // about 3.83 seconds. Seconds(0.3) adds 10 more ticks, and by about 4.17 seconds it is off
        // with SpiralEndTime cleared.
        Ents.RaiseLocalEvent(cabinet, new EntitySpokeEvent(cabinet, "play with me"));
        var data = Ents.GetComponent<AppearanceComponent>(cabinet).Data;
        Assert.Equal(true, data[PolybiusArcadeVisuals.Spiraling]);

        Seconds(3.8);
        Assert.Equal(true, data[PolybiusArcadeVisuals.Spiraling]);
        Seconds(0.3);
        Assert.Equal(false, data[PolybiusArcadeVisuals.Spiraling]);
        Assert.Null(Ents.GetComponent<PolybiusArcadeComponent>(cabinet).SpiralEndTime);
    }

    [Fact]
    public void ACursedSpeakerForgetsTheNameNeverTheSameWordTwice()
    {
        var speaker = Spawn("MobHuman");
        // The component is added directly, without the curse, so only the speech rewrite is under
        // test.
        var forgotten = Ents.AddComponent<PolybiusForgottenComponent>(speaker);
        var words = new List<string>();
        // The same sentence is spoken twelve times. LastWord records each replacement, and no two
        // consecutive ones may match.
        for (var i = 0; i < 12; i++)
        {
            var said = Say(speaker, "have you played polybius's new level?");
            Assert.DoesNotContain("polybius", said, StringComparison.OrdinalIgnoreCase);
            Assert.StartsWith("have you played ", said);
            words.Add(forgotten.LastWord);
        }

        Assert.All(words.Zip(words.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
        // Every rewrite sends the popup to the speaker alone, one popup for each of the twelve
        // lines.
        Assert.Equal(12, Popups.Count(p => p.Message == "polybius-forgotten-popup" && p.Recipients.SequenceEqual([speaker])));

        // Case is kept: shouted, at the start, and a line without the name is left alone with no popup.
        var shouted = Say(speaker, "POLYBIUS");
        Assert.Equal(shouted.ToUpperInvariant(), shouted);
        Assert.True(char.IsUpper(Say(speaker, "polybius is great")[0]));
        Assert.Equal("nothing to see", Say(speaker, "nothing to see"));
        // The count is 14: the twelve lines, plus the shouted line and the line starting with the
        // name. The untouched line adds no popup.
        Assert.Equal(14, Popups.Count(p => p.Message == "polybius-forgotten-popup"));
    }

    [Fact]
    public void AOneWordDatasetEqualToTheLastWordIsPickedAgain()
    {
        // One value serves as both Names and TrailOffs. With a single choice the no-repeat rule
        // cannot hold, so the same phrase is used again instead of the name being left in.
        Server.Prototypes.LoadString("- type: localizedDataset\n  id: PolybiusOneWord\n  values: [the game]\n");
        var speaker = Spawn("MobHuman");
        var forgotten = Ents.AddComponent<PolybiusForgottenComponent>(speaker);
        forgotten.Names = forgotten.TrailOffs = "PolybiusOneWord";

        Assert.Equal("I like the game", Say(speaker, "I like polybius"));
        Assert.Equal("I like the game", Say(speaker, "I like polybius"));
    }

    [Fact]
    public void TheCurseGrantsItsComponentsAndTakesBackOnlyThoseWhenItEnds()
    {
        var victim = Spawn("MobHuman");
        // The blur component exists before the curse, so if it survives the curse's end, ending
        // the curse removes only what it granted.
        Ents.AddComponent<PolybiusBlurComponent>(victim);
        // A two-second curse is used, and Seconds(2.1) carries the test past its end.
        Cursed(victim, 2);
        Assert.True(Ents.HasComponent<PolybiusAttackEffectsComponent>(victim));
        Assert.True(Ents.HasComponent<PolybiusFalseLawsComponent>(victim));
        Assert.True(Ents.HasComponent<PolybiusSpeciesScaresComponent>(victim));
        Assert.True(Ents.HasComponent<NarcolepsyComponent>(victim));

        Seconds(2.1);
        Assert.False(Sys<StatusEffectsSystem>().HasStatusEffect(victim, Curse));
        Assert.False(Ents.HasComponent<PolybiusAttackEffectsComponent>(victim));
        Assert.False(Ents.HasComponent<NarcolepsyComponent>(victim));
        Assert.True(Ents.HasComponent<PolybiusBlurComponent>(victim));

        // Freeze users are never given narcolepsy.
        var borg = Spawn();
        Ents.AddComponent<BorgChassisComponent>(borg);
        Cursed(borg);
        Assert.True(Ents.HasComponent<PolybiusAttackEffectsComponent>(borg));
        Assert.False(Ents.HasComponent<NarcolepsyComponent>(borg));
    }

    [Fact]
    public void TheSameEffectAppliedAgainAfterItsRemovalGrantsAgain()
    {
        var victim = Spawn("MobHuman");
        var effect = Cursed(victim);
        var removed = new StatusEffectRemovedEvent(victim);
        // The removed and applied events are raised by hand on the same effect entity. This shows
        // the grant is redone each time it is applied, not only the first time.
        Ents.RaiseLocalEvent(effect, ref removed);
        Assert.False(Ents.HasComponent<NarcolepsyComponent>(victim));

        var applied = new StatusEffectAppliedEvent(victim);
        Ents.RaiseLocalEvent(effect, ref applied);
        Assert.True(Ents.HasComponent<NarcolepsyComponent>(victim));
    }

    [Fact]
    public void MachinesFreezeWithPublicDiagnosticsWhileOrganicsOnlyFreezeWhenDiona()
    {
        var attacks = Sys<PolybiusAttackEffectsSystem>();
        var borg = Spawn();
        Ents.AddComponent<BorgChassisComponent>(borg);
        Cursed(borg);
        var effects = Ents.GetComponent<PolybiusAttackEffectsComponent>(borg);
        var human = Spawn("MobHuman", 5f);
        Cursed(human);
        var diona = Spawn("MobHuman", 10f);
        // Setting the species to Diona is enough to make an organic mob a freeze user.
        Ents.GetComponent<HumanoidAppearanceComponent>(diona).Species = "Diona";
        Assert.True(attacks.UsesFreezeAttacks(borg));
        Assert.True(attacks.UsesFreezeAttacks(diona));
        Assert.False(attacks.UsesFreezeAttacks(human));

        // Setting NextFreezeTime to Now makes the freeze due on the next tick for both. Only the
        // borg is stunned, because the human does not use freeze attacks.
        effects.NextFreezeTime = Now;
        Ents.GetComponent<PolybiusAttackEffectsComponent>(human).NextFreezeTime = Now;
        Ticks(1);
        Assert.True(Ents.HasComponent<StunnedComponent>(borg));
        Assert.False(Ents.HasComponent<StunnedComponent>(human));
        Assert.True(attacks.IsShowingAttackLines(borg));
        Assert.True(Ents.GetComponent<SandevistanGlitchComponent>(borg).ExpiresAt > Now);
        Assert.True(Ents.GetComponent<PolybiusLightFlickerComponent>(borg).EndTime > Now);
        Assert.Contains(Sys<SharedAudioSystem>().Played, p => p.Source == borg);

        // From the next update, one line per interval, shown to everyone: start, three diagnostics, end.
        Ticks(1);
        Assert.Single(Popups, p => p.Message == "polybius-silicon-diagnostic-start" && p.Recipients.Length != 1);
        // The list of lines is captured before waiting, so the order of the popups shown later can
        // be checked against it.
        var lines = new[] { "polybius-silicon-diagnostic-start" }.Concat(effects.PendingLines).ToList();
        Assert.Equal(4, effects.PendingLines.Count);
        // Four intervals are enough to drain the four queued lines, one line per interval.
        Seconds((effects.LineInterval * 4).TotalSeconds);
        Assert.False(attacks.IsShowingAttackLines(borg));
        Assert.Equal(lines, Popups.Where(p => p.Source == borg).Select(p => p.Message).ToList());
        Assert.Contains("polybius-silicon-diagnostic-end", lines);
    }

    [Fact]
    public void ForcedSleepGivesOrganicsPrivateParanoiaAndSiliconsABlackout()
    {
        var statuses = Sys<StatusEffectsSystem>();
        var human = Spawn("MobHuman");
        Cursed(human);
        var silicon = Spawn("MobHuman", 5f);
        Ents.AddComponent<SiliconComponent>(silicon);
        Cursed(silicon);
        foreach (var sleeper in new[] { human, silicon })
        {
            // Forced sleep is set before TryingToSleepEvent is raised, which is the state the
            // sleep handling reacts to.
            statuses.TrySetStatusEffectDuration(sleeper, SleepingSystem.StatusEffectForcedSleeping, TimeSpan.FromSeconds(10));
            var ev = new TryingToSleepEvent(sleeper);
            Ents.RaiseLocalEvent(sleeper, ref ev);
        }

        Ticks(1);
        Assert.Single(Popups, p => p.Message == "polybius-paranoia-start" && p.Recipients.SequenceEqual([human]));
        Assert.Single(Popups, p => p.Message == "polybius-silicon-diagnostic-start" && p.Source == silicon);
        Assert.True(statuses.HasStatusEffect(silicon, "StatusEffectVoodooBlindness"));
        Assert.False(statuses.HasStatusEffect(human, "StatusEffectVoodooBlindness"));
        // The human's paranoia lines are paced two seconds apart.
        Assert.Equal(TimeSpan.FromSeconds(2), Ents.GetComponent<PolybiusAttackEffectsComponent>(human).LineInterval);
    }

    [Fact]
    public void UnlockAlertsGoToMachinesOnlyAndWaitForLines()
    {
        var borg = Spawn();
        Ents.AddComponent<BorgChassisComponent>(borg);
        Cursed(borg);
        var human = Spawn("MobHuman", 5f);
        Cursed(human);
        var borgEffects = Ents.GetComponent<PolybiusAttackEffectsComponent>(borg);
        // A queued line whose time is an hour away keeps the attack lines showing for the whole
        // test.
        borgEffects.PendingLines.Enqueue("line");
        borgEffects.NextLineTime = Now + TimeSpan.FromHours(1);
        borgEffects.NextUnlockTime = Now;
        Ents.GetComponent<PolybiusAttackEffectsComponent>(human).NextUnlockTime = Now;
        Ticks(1);
        Assert.DoesNotContain(Popups, p => p.Message == "polybius-silicon-unlock-popup");
        // The due unlock is not shown but pushed later, so it waits for the lines to finish
        // instead of being lost.
        Assert.True(borgEffects.NextUnlockTime > Now);

        borgEffects.PendingLines.Clear();
        borgEffects.NextUnlockTime = Now;
        Ticks(1);
        // The human's unlock was due too, yet only the borg receives a popup, because the human is
        // not a machine.
        Assert.Single(Popups, p => p.Message == "polybius-silicon-unlock-popup" && p.Recipients.SequenceEqual([borg]));
        Assert.Contains(Sys<SharedAudioSystem>().Played, p => p.Source == borg && p.Sound.ToString()!.Contains("door_lock_off"));
    }

    [Fact]
    public void FalseLawsAnnounceMoodsBeforeLawsAndCountOnlyAnnouncements()
    {
        var borg = Spawn();
        Ents.AddComponent<SiliconLawBoundComponent>(borg);
        var thaven = Spawn("MobHuman", 5f);
        Ents.AddComponent<ThavenMoodsComponent>(thaven);
        Ents.AddComponent<SiliconLawBoundComponent>(thaven);
        var human = Spawn("MobHuman", 10f);
        foreach (var uid in new[] { borg, thaven, human })
        {
            Cursed(uid);
            Ents.GetComponent<PolybiusFalseLawsComponent>(uid).NextAlertTime = Now;
        }

        Ticks(1);
        // The thaven is law-bound as well but gets only a moods notification, while the plain
        // human gets neither.
        Assert.Equal([borg], Sys<SiliconLawSystem>().Notified);
        Assert.Equal([thaven], Sys<ThavenMoodsSystem>().Notified);
        Assert.Equal(1, Ents.GetComponent<PolybiusFalseLawsComponent>(borg).Alerts);
        // The human's unannounced alert leaves the count at 0, so Alerts counts only
        // announcements.
        Assert.Equal(0, Ents.GetComponent<PolybiusFalseLawsComponent>(human).Alerts);

        // While attack lines show, the alert is dropped.
        var effects = Ents.GetComponent<PolybiusAttackEffectsComponent>(borg);
        effects.PendingLines.Enqueue("line");
        effects.NextLineTime = Now + TimeSpan.FromHours(1);
        Ents.GetComponent<PolybiusFalseLawsComponent>(borg).NextAlertTime = Now;
        Ticks(1);
        // Because a line is pending, the alert is dropped and the count stays at 1.
        Assert.Equal(1, Ents.GetComponent<PolybiusFalseLawsComponent>(borg).Alerts);
    }

    [Fact]
    public void ThePoweredAnchoredCabinetPullsMobsInFrontAndReleasesThem()
    {
        // The cabinet sits at a tile centre, one mob is 1.2 below it and another is 1.2 above it.
        // The fighter stands near the front in combat mode.
        var cabinet = Spawn("PolybiusArcade", 0.5f, 0.5f);
        var front = Spawn("MobHuman", 0.5f, -0.7f);
        var behind = Spawn("MobHuman", 0.5f, 1.7f);
        var fighter = Spawn("MobHuman", 0.8f, -0.3f);
        Ents.AddComponent<CombatModeComponent>(fighter).IsInCombatMode = true;
        Ticks(1);

        Assert.True(Ents.HasComponent<PolybiusPulledComponent>(front));
        Assert.True(Ents.HasComponent<NoRotateOnMoveComponent>(front));
        // A positive Y velocity pulls the mob up toward the cabinet. Its rotation is half a turn,
        // with either sign accepted.
        Assert.True(Ents.GetComponent<PhysicsComponent>(front).LinearVelocity.Y > 0f);
        Assert.Equal(Math.PI, Math.Abs(Ents.GetComponent<TransformComponent>(front).LocalRotation.Theta), 3);
        Assert.False(Ents.HasComponent<PolybiusPulledComponent>(behind));
        Assert.Equal(Vector2.Zero, Ents.GetComponent<PhysicsComponent>(behind).LinearVelocity);

        // Pulled on, it stops at the cabinet, held in front of it.
        Ticks(60);
        // After 60 more ticks the mob has stopped at least 0.85 below the cabinet's centre, at Y ≤
        // -0.35, and it is still marked as pulled.
        Assert.True(Sys<SharedTransformSystem>().GetWorldPosition(front).Y <= 0.5f - 0.85f + 1e-4f);
        Assert.True(Ents.HasComponent<PolybiusPulledComponent>(front));

        // Cutting power ends the pull, and the pulled mob loses both components the pull gave it.
        Ents.GetComponent<ApcPowerReceiverComponent>(cabinet).Powered = false;
        Ticks(1);
        Assert.False(Ents.HasComponent<PolybiusPulledComponent>(front));
        Assert.False(Ents.HasComponent<NoRotateOnMoveComponent>(front));
        Assert.False(Ents.HasComponent<PolybiusPulledComponent>(fighter));
        // The fighter, never marked as pulled, keeps its NoRotateOnMoveComponent, so the release
        // does not strip that component from mobs it is not holding.
        Assert.True(Ents.HasComponent<NoRotateOnMoveComponent>(fighter));
    }

    [Fact]
    public void SpeciesScaresEmoteThenPopUpAndSoundAfterTheDelay()
    {
        var human = Spawn("MobHuman");
        Cursed(human);
        var scares = Ents.GetComponent<PolybiusSpeciesScaresComponent>(human);
        scares.NextScareTime = Now;
        Ticks(1);
        // The scare happens in two steps: the emote comes first, and the scare is held as pending.
        Assert.Equal([(human, "Gasp")], Sys<ChatSystem>().Emotes);
        Assert.NotNull(scares.PendingScare);
        Assert.DoesNotContain(Popups, p => p.Message == "polybius-scare-human-footsteps");

        // After one second (31 ticks) the pending scare has fired: a private popup and a footstep
        // sound.
        Seconds(1);
        Assert.Null(scares.PendingScare);
        Assert.Single(Popups, p => p.Message == "polybius-scare-human-footsteps" && p.Recipients.SequenceEqual([human]));
        Assert.Contains(Sys<SharedAudioSystem>().Played, p => p.Source == human && p.Sound.ToString()!.Contains("footstep"));
    }

    /// <summary>A station with one grid of steel floor from -3 to 3 each way.</summary>
    private (EntityUid Station, EntityUid Grid) Station()
    {
        var station = Spawn();
        // The cargo order database and the station's list of grids are what the event tests read
        // the station through.
        Ents.AddComponent<StationCargoOrderDatabaseComponent>(station);
        var grid = Spawn();
        var tiles = Ents.AddComponent<MapGridComponent>(grid).Tiles;
        Ents.AddComponent<StationDataComponent>(station).Grids.Add(grid);
        var steel = new Tile(Server.Prototypes.Index<ContentTileDefinition>("FloorSteel").TileId);
        for (var x = -3; x <= 3; x++)
        for (var y = -3; y <= 3; y++)
            tiles[new Vector2i(x, y)] = steel;
        return (station, grid);
    }

    /// <summary>Spawned on the grid's tile, anchored as its prototype says unless told to stand loose.</summary>
    private EntityUid OnGrid(string proto, EntityUid grid, int x, int y, bool anchored = true)
    {
        var uid = Ents.SpawnEntity(proto, new EntityCoordinates(grid, new Vector2(x + 0.5f, y + 0.5f)));
        // With &=, the prototype's anchoring is kept when anchored is true and always cleared when
        // it is false. An unanchored prototype is never anchored here.
        Ents.GetComponent<TransformComponent>(uid).Anchored &= anchored;
        return uid;
    }

    /// <summary>Starts the rule as the game ticker would, with the delivery chance given.</summary>
    private void StartRule(float deliveryChance)
    {
        var rule = Spawn("PolybiusEvent");
        // A chance of 1 makes the rule deliver and a chance of 0 makes it skip delivery. The tick
        // after starting lets the rule's work run.
        Ents.GetComponent<PolybiusRuleComponent>(rule).DeliveryChance = deliveryChance;
        Assert.True(Sys<GameTicker>().StartGameRule(rule));
        Ticks(1);
    }

    private List<EntityUid> Cabinets() => Ents.EntityQuery<PolybiusArcadeComponent>().Select(c => c.Owner).ToList();

    [Fact]
    public void TheEventDeliversTheCabinetToTheStationTelepadWithPopupSoundAndRadio()
    {
        var (_, grid) = Station();
        var console = OnGrid("ComputerCargoOrders", grid, 0, 0);
        var pad = OnGrid("CargoTelepad", grid, 2, 2);
        StartRule(1f);

        var cabinet = Assert.Single(Cabinets());
        // The cabinet lands on the telepad's exact coordinates.
        Assert.Equal(Ents.GetComponent<TransformComponent>(pad).Coordinates, Ents.GetComponent<TransformComponent>(cabinet).Coordinates);
        var mob = Ents.SpawnEntity("MobHuman", new EntityCoordinates(grid, new Vector2(2.5f, 1.3f)));
        // A mob placed just below the pad is pulled within one tick, so the delivered cabinet is
        // already active.
        Ticks(1);
        Assert.True(Ents.HasComponent<PolybiusPulledComponent>(mob));
        Assert.Single(Popups, p => p.Message.StartsWith("polybius-rule-order-popup") && p.Source == console);
        Assert.Contains(Sys<SharedAudioSystem>().Played, p => p.Source == console);
        var radio = Assert.Single(Sys<RadioSystem>().Sent);
        Assert.Equal("Supply", radio.Channel.Id);
        Assert.StartsWith("cargo-console-unlock-approved-order-broadcast", radio.Message);
    }

    [Fact]
    public void WithoutATelepadTheOrderIsAddedApproved()
    {
        var (station, grid) = Station();
        OnGrid("ComputerCargoOrders", grid, 0, 0);
        StartRule(1f);
        // With no telepad, nothing is spawned. Instead a single approved order for the cabinet is
        // added to the Cargo orders.
        var order = Assert.Single(Ents.GetComponent<StationCargoOrderDatabaseComponent>(station).Orders["Cargo"]);
        Assert.True(order.Approved);
        Assert.Equal("PolybiusArcade", order.ProductId);
        Assert.Empty(Cabinets());
    }

    [Fact]
    public void WithoutDeliveryAnArcadeOnTheFloorIsSwappedForTheCabinet()
    {
        var (_, grid) = Station();
        var arcade = OnGrid("SpaceVillainArcade", grid, 1, 1);
        // The arcade is rotated 1 radian so the test can check that the replacement keeps the
        // rotation.
        Ents.GetComponent<TransformComponent>(arcade).LocalRotation = new Angle(1.0);
        var plating = Server.Prototypes.Index<ContentTileDefinition>("Plating").TileId;
        Ents.GetComponent<MapGridComponent>(grid).Tiles[new Vector2i(-2, -2)] = new Tile(plating);
        // An arcade standing on plating is left in place, so only arcades on the steel floor are
        // swapped.
        var onPlating = OnGrid("SpaceVillainArcade", grid, -2, -2);
        StartRule(0f);

        Assert.False(Ents.EntityExists(arcade));
        Assert.True(Ents.EntityExists(onPlating));
        var cabinet = Assert.Single(Cabinets());
        var xform = Ents.GetComponent<TransformComponent>(cabinet);
        // The cabinet takes the swapped arcade's tile centre (1.5,1.5), its anchoring and its
        // rotation.
        Assert.Equal((new Vector2(1.5f, 1.5f), true), (xform.LocalPosition, xform.Anchored));
        Assert.Equal(1.0, xform.LocalRotation.Theta);
    }

    [Fact]
    public void ADismantledCabinetComesBackBesideAVendingMachineOnAFreeFloorTile()
    {
        var (_, grid) = Station();
        var cabinet = OnGrid("PolybiusArcade", grid, 3, 3);
        OnGrid("VendingMachineCola", grid, 0, 0);
        var tiles = Ents.GetComponent<MapGridComponent>(grid).Tiles;
        // Three neighbours of the vending machine are unusable: plating to the west, no tile to
        // the north and an airlock to the east. The south tile holds an unanchored machine.
        tiles[new Vector2i(-1, 0)] = new Tile(Server.Prototypes.Index<ContentTileDefinition>("Plating").TileId);
        tiles.Remove(new Vector2i(0, 1));
        OnGrid("Airlock", grid, 1, 0);
        var blocker = OnGrid("VendingMachineCola", grid, 0, -1, anchored: false);

        var frame = OnGrid("SpaceVillainArcade", grid, 3, 2);
        // Removing the arcade component leaves a frame that is not itself an arcade, standing in
        // for the dismantled cabinet.
        Ents.RemoveComponent<SpaceVillainArcadeComponent>(frame);
        Ents.RaiseLocalEvent(cabinet, new ConstructionChangeEntityEvent(frame, cabinet));
        Ticks(1);
        Assert.True(Ents.EntityExists(frame));
        // With every neighbour unusable, even one blocked only by a loose entity, the frame stays
        // and no cabinet comes back.
        Assert.Single(Cabinets());

        // Deleting the blocker frees (0,-1), so the retry places the cabinet at its centre
        // (0.5,-0.5) and removes the frame.
        Ents.DeleteEntity(blocker);
        Ents.RaiseLocalEvent(cabinet, new ConstructionChangeEntityEvent(frame, cabinet));
        Ticks(1);
        Assert.False(Ents.EntityExists(frame));
        var back = Assert.Single(Cabinets(), c => c != cabinet);
        Assert.Equal(new Vector2(0.5f, -0.5f), Ents.GetComponent<TransformComponent>(back).LocalPosition);
        Assert.Single(Popups, p => p.Message == "polybius-arcade-respawn-popup");
    }
}
