using System.Numerics;
using Content.Host;
using Content.Omu.Server.Crewlet;
using Content.Omu.Shared.Crewlet;
using Content.Server.Chat.Systems;
using Content.Server.Instruments;
using Content.Server.NPC.HTN;
using Content.Shared.Animals.Components;
using Content.Shared.Bed.Cryostorage;
using Content.Shared.Bed.Sleep;
using Content.Shared.Buckle;
using Content.Shared.Buckle.Components;
using Content.Shared.Chat;
using Content.Shared.Chemistry.Components;
using Content.Shared.Climbing.Components;
using Content.Shared.Clothing.Components;
using Content.Shared.Chat.TypingIndicator;
using Content.Shared.Cuffs.Components;
using Content.Shared.Damage;
using Content.Shared.Damage.Components;
using Content.Shared.Damage.Systems;
using Content.Shared.Doors.Components;
using Content.Shared.Examine;
using Content.Shared.Fluids;
using Content.Shared.Fluids.Components;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Interaction;
using Content.Shared.Interaction.Components;
using Content.Shared.Inventory;
using Content.Shared.Item;
using Content.Shared.Maps;
using Content.Shared.Mind;
using Content.Shared.Mind.Components;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Components;
using Content.Shared.Mobs.Systems;
using Content.Shared.Movement.Pulling.Systems;
using Content.Shared.Nutrition.Components;
using Content.Shared.Nutrition.EntitySystems;
using Content.Shared.Movement.Systems;
using Content.Shared.Popups;
using Content.Shared.Sound.Components;
using Content.Shared.Storage.Components;
using Content.Shared.Stunnable;
using Content.Shared.Wall;
using Content.Shared.Whitelist;
using Content.Velrivo.Maths.FixedPoint;
using Content.Velrivo.Shared.Paint;
using Robust.Server.Player;
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Network;
using Robust.Shared.Random;

namespace Content.Tests;

/// <summary>The crewlet brain (006 Crewlet), run from its HTN operator in a booted server.</summary>
public sealed class CrewletBrainTests : ServerTest
{
    public CrewletBrainTests() => Server.Dependencies.Resolve<IRobustRandom>().SetSeed(16);

    private EntityUid Player(string name, float x = 0f, string proto = "MobHuman")
    {
        var mob = Spawn(proto, x);
        var players = (PlayerManager) Server.Dependencies.Resolve<IPlayerManager>();
        var session = players.Connect(new NetUserId(Guid.NewGuid()), name);
        players.JoinGame(session);
        players.SetAttachedEntity(session, mob);
        var mind = Ents.Spawn(null);
        Ents.AddComponent<MindComponent>(mind).UserId = session.UserId;
        Ents.GetComponent<MindComponent>(mind).OwnedEntity = mob;
        Ents.EnsureComponent<MindContainerComponent>(mob).Mind = mind;
        return mob;
    }

    /// <summary>A crewlet copied from a template player, owned by <paramref name="owner"/>, standing at x.</summary>
    private Entity<CrewletBrainComponent> Crewlet(EntityUid owner, float x, string proto = "MobHuman")
    {
        var template = Player("template", -20f, proto);
        Assert.True(Sys<CrewletSystem>().TryCreate(template, owner, new MapCoordinates(new Vector2(x, 0f), Server.DefaultMap), out var crewlet));
        return (crewlet.Value, Ents.GetComponent<CrewletBrainComponent>(crewlet.Value));
    }

    private float X(EntityUid uid) => Sys<SharedTransformSystem>().GetWorldPosition(uid).X;

    private void Say(EntityUid speaker, string line)
        => Sys<ChatSystem>().TrySendInGameICMessage(speaker, line, InGameICChatType.Speak, false);

    private bool Said(EntityUid speaker, string line)
        => Sys<ChatSystem>().Said.Any(s => s.Source == speaker && s.Message == line);

    private void Place(EntityUid uid, float x) => Sys<SharedTransformSystem>().SetMapCoordinates(uid, new MapCoordinates(new Vector2(x, 0f), Server.DefaultMap));

    /// <summary>Steel floor under everything from -10 to 40 along x and -5 to 5 along y.</summary>
    private void Floor()
    {
        var tiles = Ents.AddComponent<MapGridComponent>(Spawn()).Tiles;
        var steel = new Tile(Server.Prototypes.Index<ContentTileDefinition>("FloorSteel").TileId);
        for (var x = -10; x < 40; x++)
        for (var y = -5; y < 5; y++)
            tiles[new Vector2i(x, y)] = steel;
    }

    private void Feels(EntityUid crewlet, EntityUid person, float opinion)
        => Ents.GetComponent<CrewletReputationComponent>(crewlet).Opinions[person] = new CrewletOpinion(opinion, Server.Timing.CurTime);

    private IEnumerable<EntityUid> Spawned(string proto)
        => Ents.GetEntities().Where(e => Ents.GetComponent<MetaDataComponent>(e).EntityPrototype?.ID == proto);

    /// <summary>Ticks until the popup is touched or a minute passes; whether it was.</summary>
    private bool TouchedWithin(InteractionPopupComponent popup)
    {
        for (var i = 0; i < 30 * 60 && popup.LastInteractTime == TimeSpan.Zero; i++)
            Ticks(1);
        return popup.LastInteractTime > TimeSpan.Zero;
    }

    private static DamageSpecifier Blunt(int amount) => new() { DamageDict = { ["Blunt"] = FixedPoint2.New(amount) } };

    [Fact]
    public void OwnerCommandsStayComeFetchAndName()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        Ticks(30 * 4);

        // "stay": it keeps its place while the owner walks off.
        Say(owner, "stay");
        Place(owner, 8f);
        Ticks(30 * 2);
        Assert.Equal(CrewletActivity.Stay, crewlet.Comp.Activity);
        Assert.InRange(X(crewlet), 0f, 2f);
        Assert.True(Said(crewlet, "crewlet-command-echo (command: stay)"));

        // "come": the stay ends and it walks up close, nearer than it would follow on its own.
        Place(owner, 5f);
        Say(owner, "come here");
        Ticks(30 * 3);
        Assert.InRange(X(crewlet), 3f, 7f);

        // Fetch by name: it picks the toolbox up and drops it at the owner's feet.
        var toolbox = Spawn(null, 9f);
        Ents.AddComponent<ItemComponent>(toolbox);
        Sys<MetaDataSystem>().SetEntityName(toolbox, "toolbox");
        Say(owner, "fetch the toolbox");
        Ticks(30 * 8);
        Assert.InRange(X(toolbox), 4f, 6f);
        Assert.False(Sys<SharedHandsSystem>().IsHolding(crewlet.Owner, toolbox));

        // Its name called, it answers with a line it remembers.
        Ents.EnsureComponent<ParrotMemoryComponent>(crewlet).SpeechMemories.Add(new SpeechMemory(null, "good morning"));
        Say(owner, $"hey {Ents.GetComponent<MetaDataComponent>(crewlet).EntityName}!");
        Ticks(2);
        Assert.True(Said(crewlet, "good morning"));
    }

    [Fact]
    public void OpensAClosedAirlockOnItsRouteAndWalksThrough()
    {
        // A one-tile corridor of floor on a grid, with an airlock across it between the crewlet and its owner.
        var grid = Spawn();
        var tiles = Ents.AddComponent<MapGridComponent>(grid).Tiles;
        for (var x = -2; x < 10; x++)
            tiles[new Vector2i(x, 0)] = new Tile(Server.Prototypes.Index<ContentTileDefinition>("FloorSteel").TileId);
        var airlock = Ents.SpawnEntity("Airlock", new EntityCoordinates(grid, new Vector2(2.5f, 0.5f)));
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 0f);
        var xforms = Sys<SharedTransformSystem>();
        xforms.SetCoordinates(crewlet, new EntityCoordinates(grid, new Vector2(0.5f, 0.5f)));
        xforms.SetCoordinates(owner, new EntityCoordinates(grid, new Vector2(6.5f, 0.5f)));
        Ticks(30);

        Say(owner, "come here");
        Ticks(30 * 6);
        Assert.Equal(DoorState.Open, Ents.GetComponent<DoorComponent>(airlock).State);
        Assert.True(X(crewlet) > 3.5f);
    }

    [Fact]
    public void LearnsAHabitFromTheOwnerAndRepeatsIt()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        var brush = Spawn("Paintbrush", 0.5f);
        var canvases = new[] { Spawn("PaintCanvas", 3f, 1f), Spawn("PaintCanvas", 3f, -1f) };
        var hands = Sys<SharedHandsSystem>();
        Ticks(30);

        // The owner paints twice in its sight: a brush used on a canvas.
        Assert.True(hands.TryPickupAnyHand(owner, brush));
        foreach (var canvas in canvases)
        {
            Sys<SharedInteractionSystem>().UserInteraction(owner, Ents.GetComponent<TransformComponent>(canvas).Coordinates, canvas);
            Sys<SharedUserInterfaceSystem>().CloseUi(canvas, PaintUiKey.Key, owner);
            Ticks(30 * 2);
        }
        hands.TryDrop(owner, brush);
        Assert.Contains(crewlet.Comp.Habits, h => h.Learned && h.Key.Action == CrewletToolAction.Use && h.Key.Tool == "Paintbrush");

        // Left to itself (idling into its habits), it picks the brush up and takes it to a canvas.
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Habit] = 1f };
        for (var i = 0; i < 30 * 120 && !canvases.Any(c => Sys<SharedUserInterfaceSystem>().IsUiOpen(c, PaintUiKey.Key, crewlet)); i++)
            Ticks(1);
        Assert.Contains(canvases, c => Sys<SharedUserInterfaceSystem>().IsUiOpen(c, PaintUiKey.Key, crewlet));

        // Struck by its owner right after, it unlearns the habit and cries.
        Sys<DamageableSystem>().TryChangeDamage(crewlet, Blunt(10), origin: owner);
        Assert.DoesNotContain(crewlet.Comp.Habits, h => h.Key.Tool == "Paintbrush");
        Assert.Contains(Sys<SharedChatSystem>().Emotes, e => e.Source == crewlet.Owner && e.Emote == "Crying");
    }

    [Fact]
    public void HurtItStrikesBackThenRests()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        var stranger = Player("stranger", 3f);
        Ents.AddComponent<DamageableComponent>(stranger);
        Ticks(30);

        Sys<DamageableSystem>().TryChangeDamage(crewlet, Blunt(10), origin: stranger);
        Ticks(30 * 2);
        Assert.True(Ents.GetComponent<DamageableComponent>(stranger).TotalDamage > 0);
        Assert.Equal(CrewletActivity.Rest, crewlet.Comp.Activity);
    }

    [Fact]
    public void StaresBackHugsBackSaysHelloAndRecognizesItsTemplate()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        var stranger = Player("stranger", 4f);
        Ticks(30 * 5);

        // Examined, it says it is being looked at, walks up and stares.
        Ents.EventBus.RaiseLocalEvent(crewlet, new ExaminedEvent(crewlet, stranger, true));
        Assert.Contains(Sys<SharedPopupSystem>().Shown, p => p.Message == "crewlet-looking" && p.Recipients.SequenceEqual([stranger]));
        Ticks(30 * 3);
        Assert.True(Said(crewlet, "crewlet-stare"));
        Assert.True(Sys<SharedTransformSystem>().GetWorldPosition(crewlet).X > 3f);

        // Hugged by someone it does not mind, it hugs them back.
        crewlet.Comp.HugBackChance = 1f;
        var popup = Ents.AddComponent<InteractionPopupComponent>(stranger);
        Ticks(30 * 5);
        Sys<SharedInteractionSystem>().UserInteraction(stranger, Ents.GetComponent<TransformComponent>(crewlet).Coordinates, crewlet);
        var hugged = popup.LastInteractTime;
        Ticks(30);
        Assert.True(popup.LastInteractTime > hugged);

        // Someone it likes comes up: it types and says hello.
        var friend = Player("friend", 30f);
        Feels(crewlet, friend, 30f);
        Place(friend, X(crewlet) + 2f);
        Ticks(30 * 3);
        Assert.Contains(Sys<ChatSystem>().Said, s => s.Source == crewlet.Owner && s.Type == InGameICChatType.Speak && s.Message.EndsWith("(name: human)"));

        // The one it was copied from comes up: it knows that face.
        crewlet.Comp.RecognizeChance = 1f;
        Place(Ents.GetComponent<CrewletComponent>(crewlet).Template!.Value, X(crewlet) - 2f);
        Ticks(30 * 3);
        Assert.Contains(Sys<ChatSystem>().Said, s => s.Source == crewlet.Owner && s.Type == InGameICChatType.Emote && s.Message == "crewlet-recognize-stare (name: human)");
    }

    [Fact]
    public void IdleItTakesAHornToTheOwnerAndHonks()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Honk] = 1f };
        var horn = Spawn(null, 4f);
        Ents.AddComponent<ItemComponent>(horn);
        Ents.AddComponent<EmitSoundOnUseComponent>(horn).Sound = new SoundPathSpecifier("/Audio/Items/bikehorn.ogg");

        for (var i = 0; i < 30 * 60 && !Sys<SharedAudioSystem>().Played.Any(p => p.Source == horn); i++)
            Ticks(1);
        Assert.Contains(Sys<SharedAudioSystem>().Played, p => p.Source == horn);
        Assert.True(Sys<SharedHandsSystem>().IsHolding(crewlet.Owner, horn));
        Assert.InRange(X(crewlet), -2.5f, 2.5f);
    }

    [Fact]
    public void ItsHtnTaskStartsAndStopsItAndAPlayerTakesItOver()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        Ticks(1);
        Assert.True(crewlet.Comp.Active);

        // A player's mind entering the body stops the AI; the plan keeps running but it no longer thinks.
        Ents.EventBus.RaiseLocalEvent(crewlet, new MindAddedMessage(crewlet, Ents.Spawn(null)));
        Assert.False(crewlet.Comp.Active);
        Ticks(30 * 4);
        Assert.False(crewlet.Comp.Active);
        Assert.InRange(X(crewlet), 0.9f, 1.1f);

        // A second crewlet stops when its task does, with its HTN brain taken away.
        var other = Crewlet(owner, -1f);
        Ticks(30);
        Assert.True(other.Comp.Active);
        Ents.RemoveComponent<HTNComponent>(other);
        Assert.False(other.Comp.Active);
    }

    [Fact]
    public void GreetsFollowsIsRecalledMournsAndIsOrphanedByCryo()
    {
        var owner = Player("owner");
        var popup = Ents.AddComponent<InteractionPopupComponent>(owner);
        var crewlet = Crewlet(owner, 3f);
        Ticks(30 * 4);

        // It walks up to its new owner and hugs them.
        Assert.True(popup.LastInteractTime > TimeSpan.Zero);

        // It keeps within follow range of an owner who walks off.
        Place(owner, 9f);
        Ticks(30 * 5);
        Assert.InRange(X(crewlet), 4f, 9f);

        // Unable to walk and left far behind for 90 seconds, it is pulled through a portal to its owner.
        Ents.GetComponent<MovementSpeedModifierComponent>(crewlet).BaseWalkSpeed = 0f;
        Place(owner, 30f);
        Ticks(30 * 95);
        Assert.InRange(X(crewlet), 29f, 31f);
        Assert.True(Said(crewlet, "crewlet-recall (name: human)"));
        Assert.Contains(Sys<SharedPopupSystem>().Shown, p => p.Message == "crewlet-dread" && p.Recipients.SequenceEqual([owner]));

        // A dead owner is mourned with a line.
        Sys<MobStateSystem>().ChangeMobState(owner, MobState.Dead);
        Ticks(30 * 2);
        Assert.Equal(CrewletActivity.Mourn, crewlet.Comp.Activity);
        Assert.Contains(Sys<ChatSystem>().Said, s => s.Source == crewlet.Owner && s.Message.EndsWith("(name: human)") && !s.Message.StartsWith("crewlet-recall"));

        // An owner in cryostorage for a minute is given up.
        Sys<MobStateSystem>().ChangeMobState(owner, MobState.Alive);
        Ents.AddComponent<CryostorageContainedComponent>(owner);
        Ticks(30 * 62);
        Assert.Null(Ents.GetComponent<CrewletComponent>(crewlet).CrewletOwner);
        Assert.Null(crewlet.Comp.KnownOwner);
    }

    [Fact]
    public void WorriesForAHurtOwnerAndEscapesRestraints()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        var stranger = Player("stranger", 4f);
        var containers = Sys<SharedContainerSystem>();
        Ticks(30 * 4);

        // The owner hurt, it cries and comes to hug them.
        Ents.AddComponent<DamageableComponent>(owner);
        var popup = Ents.AddComponent<InteractionPopupComponent>(owner);
        Sys<DamageableSystem>().TryChangeDamage(owner, Blunt(10), origin: stranger);
        Ticks(30 * 2);
        Assert.Contains(Sys<SharedChatSystem>().Emotes, e => e.Source == crewlet.Owner && e.Emote == "Crying");
        Assert.True(popup.LastInteractTime > TimeSpan.Zero);

        // Shut in a closet, it opens it.
        var closet = Spawn(null, 1f);
        var storage = Ents.AddComponent<EntityStorageComponent>(closet);
        containers.Insert(crewlet.Owner, containers.EnsureContainer<Container>(closet, EntityStorageComponent.ContainerName));
        Ticks(30 * 16);
        Assert.True(storage.Open);
        Assert.False(containers.IsEntityInContainer(crewlet));

        // Buckled to a chair and pulled along, it gets loose of both.
        var chair = Spawn(null, 1f);
        Ents.AddComponent<StrapComponent>(chair).BuckledEntities.Add(crewlet);
        var buckle = Ents.EnsureComponent<BuckleComponent>(crewlet);
        (buckle.Buckled, buckle.BuckledTo) = (true, chair);
        Sys<PullingSystem>().TryStartPull(stranger, crewlet);
        Ticks(30 * 32);
        Assert.False(buckle.Buckled);
        Assert.False(Sys<PullingSystem>().IsPulled(crewlet));

        // Cuffed, it slips the cuff off.
        crewlet.Comp.SlipCuffsChance = 1f;
        var cuff = Spawn(null, 1f);
        Ents.AddComponent<CuffableComponent>(crewlet).CuffedHandCount = 2;
        containers.Insert(cuff, containers.EnsureContainer<Container>(crewlet, CuffableComponent.Container));
        Ticks(30 * 10);
        Assert.Equal(0, Ents.GetComponent<CuffableComponent>(crewlet).CuffedHandCount);
    }

    [Fact]
    public void SpeaksFromMemoryGlowsBleedsAndDances()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        Ticks(30 * 4);

        // A remembered line is typed, then said.
        Ents.EnsureComponent<ParrotMemoryComponent>(crewlet).SpeechMemories.Add(new SpeechMemory(null, "cake"));
        var typed = false;
        for (var i = 0; i < 30 * 70 && !Said(crewlet, "cake"); i++)
        {
            Ticks(1);
            typed |= Ents.TryGetComponent(crewlet, out AppearanceComponent? look) && look.Data.GetValueOrDefault(TypingIndicatorVisuals.State) is TypingIndicatorState.Typing;
        }
        Assert.True(typed);
        Assert.True(Said(crewlet, "cake"));

        // A speech roll that glows flares it; one that bleeds spills its blood.
        (crewlet.Comp.TypingChance, crewlet.Comp.GlowChance) = (0f, 1f);
        Ticks(30 * 4);
        Assert.NotEmpty(Spawned("CrewletGlow"));
        Assert.NotEmpty(Spawned("CrewletFlare"));
        (crewlet.Comp.GlowChance, crewlet.Comp.BloodWaveChance) = (0f, 1f);
        Ticks(30 * 4);
        Assert.Contains(Sys<ChatSystem>().Said, s => s.Source == crewlet.Owner && s.Message == "crewlet-blood-wave");
        Assert.Contains(Ents.GetEntities(), e => Ents.HasComponent<PuddleComponent>(e));

        // Music within earshot sets it dancing, turning on each beat.
        crewlet.Comp.BloodWaveChance = 0f;
        var instrument = Spawn(null, 4f);
        Ents.AddComponent<InstrumentComponent>(instrument).Playing = true;
        Ents.AddComponent<ActiveInstrumentComponent>(instrument);
        Ticks(30 * 2);
        Assert.Equal(CrewletActivity.Dance, crewlet.Comp.Activity);
        Assert.True(crewlet.Comp.Count > 0);
        Assert.NotEqual(0d, Ents.GetComponent<TransformComponent>(crewlet).LocalRotation.Theta);
    }

    [Fact]
    public void MergesIntoAFleshAnomalyNearby()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        var anomaly = Spawn("AnomalyFlesh", 4f);
        Ticks(30 * 10);

        Assert.True(Ents.HasComponent<CrewletMergedAnomalyComponent>(anomaly));
        Assert.False(crewlet.Comp.Active);
        Assert.False(Ents.HasComponent<HTNComponent>(crewlet));
        Assert.Contains(Sys<SharedPopupSystem>().Shown, p => p.Message.StartsWith("crewlet-merge-start"));
    }

    [Fact]
    public void KeepsAwayFromABullyAndIsJealousOfTheOwnersFriend()
    {
        Floor();
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        Ticks(30 * 4);

        // Someone it dislikes comes close: it walks off out of their reach.
        var bully = Player("bully", X(crewlet) + 1.5f);
        Feels(crewlet, bully, -30f);
        Ticks(30 * 3);
        Assert.True(Vector2.Distance(Sys<SharedTransformSystem>().GetWorldPosition(crewlet), Sys<SharedTransformSystem>().GetWorldPosition(bully)) >= 2f);
        Place(bully, 35f);

        // Fond of its owner, it sees them pet another crewlet, and shoves that one, which turns on it.
        var rival = Crewlet(Player("neighbour", -3f), -1f);
        Ticks(30 * 4);
        Feels(crewlet, owner, 50f);
        crewlet.Comp.JealousChance = 1f;
        Sys<SharedInteractionSystem>().UserInteraction(owner, Ents.GetComponent<TransformComponent>(rival).Coordinates, rival);
        Ticks(30 * 4);
        Assert.Equal(crewlet.Owner, rival.Comp.RetaliationTarget);
    }

    [Fact]
    public void ShadowsTheOwnerAsleepDownAndSeated()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 4f);
        Ticks(30 * 4);

        // The owner asleep, it lies down to sleep beside them, and wakes with them.
        Assert.True(Sys<SleepingSystem>().TrySleeping(owner));
        Ticks(30 * 6);
        Assert.True(Ents.HasComponent<SleepingComponent>(crewlet));
        Sys<SleepingSystem>().TryWaking(owner);
        Ticks(2);
        Assert.False(Ents.HasComponent<SleepingComponent>(crewlet));

        // The owner crawling, it crawls too, and gets up again with them.
        Ticks(30 * 4);
        Sys<SharedStunSystem>().TryCrawling(owner, true, false, false, false);
        Ticks(30 * 6);
        Assert.False(Ents.GetComponent<KnockedDownComponent>(crewlet).AutoStand);
        Ents.RemoveComponent<KnockedDownComponent>(owner);
        Ticks(2);
        Assert.True(Ents.GetComponent<KnockedDownComponent>(crewlet).AutoStand);

        // The owner seated, it takes the free seat beside them, and gets up with them.
        crewlet.Comp.IdleWeights = new();
        var seats = new[] { Spawn(null, 0f), Spawn(null, 2f, 1f) };
        foreach (var seat in seats)
            Ents.AddComponent<StrapComponent>(seat);
        Ents.EnsureComponent<BuckleComponent>(owner);
        var buckle = Ents.EnsureComponent<BuckleComponent>(crewlet);
        Ticks(30 * 4);
        Sys<SharedInteractionSystem>().UserInteraction(owner, Ents.GetComponent<TransformComponent>(seats[0]).Coordinates, seats[0]);
        for (var i = 0; i < 30 * 30 && !buckle.Buckled; i++)
            Ticks(1);
        Assert.Equal(seats[1], buckle.BuckledTo);
        Sys<SharedBuckleSystem>().TryUnbuckle(owner, owner);
        Ticks(2);
        Assert.False(buckle.Buckled);
    }

    [Fact]
    public void PlaysTagWithAnotherCrewletAndFightsItUntilATruce()
    {
        Floor();
        var owner = Player("owner");
        var first = Crewlet(owner, 1f);
        var second = Crewlet(owner, -1f);
        first.Comp.IdleWeights = new() { [CrewletActivity.Tag] = 1f };
        second.Comp.IdleWeights = new();

        // Tagged, the other one chases back and tags it.
        var tagged = Ents.GetComponent<InteractionPopupComponent>(first);
        var chased = false;
        for (var i = 0; i < 30 * 60 && tagged.LastInteractTime == TimeSpan.Zero; i++)
        {
            Ticks(1);
            chased |= second.Comp.Activity == CrewletActivity.Tag && second.Comp.Target == first.Owner;
        }
        Assert.True(chased);
        Assert.True(tagged.LastInteractTime > TimeSpan.Zero);

        // Hurt by the other, it hits back and they brawl, until a truce after fifteen seconds.
        first.Comp.IdleWeights = new();
        Sys<DamageableSystem>().TryChangeDamage(second, Blunt(10), origin: first);
        Ticks(30 * 2);
        Assert.True(Ents.GetComponent<DamageableComponent>(first).TotalDamage > 0);
        Ticks(30 * 20);
        Assert.True(first.Comp.CrewletTruceUntil > Server.Timing.CurTime && second.Comp.CrewletTruceUntil > Server.Timing.CurTime);
        for (var i = 0; i < 30 * 10; i++)
        {
            Ticks(1);
            Assert.NotEqual(CrewletActivity.Retaliate, first.Comp.Activity);
            Assert.NotEqual(CrewletActivity.Retaliate, second.Comp.Activity);
        }
    }

    [Fact]
    public void IdleItLootsPetsKnocksMopsWandersAndGlances()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        Ticks(30 * 4);

        // It picks up something lying about and brings it to its owner.
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Loot] = 1f };
        var trinket = Spawn(null, 5f, 2f);
        Ents.AddComponent<ItemComponent>(trinket);
        for (var i = 0; i < 30 * 60 && (Sys<SharedHandsSystem>().IsHolding(crewlet.Owner, trinket) || X(trinket) > 2f); i++)
            Ticks(1);
        Assert.InRange(X(trinket), -2f, 2f);

        // It goes over to pet an animal.
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Pet] = 1f };
        var animal = Spawn(null, -3f);
        Ents.AddComponent<MobStateComponent>(animal);
        Assert.True(TouchedWithin(Ents.AddComponent<InteractionPopupComponent>(animal)));

        // It knocks on a window in the wall.
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Knock] = 1f };
        var window = Spawn(null, 2f, 3f);
        Ents.AddComponent<WallMountComponent>(window);
        Assert.True(TouchedWithin(Ents.AddComponent<InteractionPopupComponent>(window)));

        // It mops up a pool of blood, which would never dry by itself.
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Mop] = 1f };
        var stain = Spawn(null, 3f, -2f);
        Sys<SharedPuddleSystem>().TrySpillAt(stain, new Solution("Blood", FixedPoint2.New(20)), out var puddle);
        for (var i = 0; i < 30 * 60 && Ents.EntityExists(puddle); i++)
            Ticks(1);
        Assert.False(Ents.EntityExists(puddle));

        // On a floor, it wanders about near its owner and glances around.
        Floor();
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Glance] = 1f };
        var xform = Ents.GetComponent<TransformComponent>(crewlet);
        var (wandered, glanced) = (false, false);
        for (var i = 0; i < 30 * 30 && !(wandered && glanced); i++)
        {
            var (was, facing) = (Sys<SharedTransformSystem>().GetWorldPosition(crewlet), xform.LocalRotation);
            Ticks(1);
            wandered |= crewlet.Comp.Activity == CrewletActivity.Wander && Sys<SharedTransformSystem>().GetWorldPosition(crewlet) != was;
            glanced |= crewlet.Comp.Activity == CrewletActivity.Glance && xform.LocalRotation != facing;
        }
        Assert.True(wandered && glanced);
    }

    [Fact]
    public void IdleItWakesASleeperHugsSitsClimbsAndMimics()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        crewlet.Comp.IdleWeights = new();
        Ticks(30 * 4);

        // It shakes a sleeping animal awake.
        var sleeper = Spawn(null, -2f, 2f);
        Ents.AddComponent<MobStateComponent>(sleeper);
        Ents.AddComponent<SleepingComponent>(sleeper);
        for (var i = 0; i < 30 * 30 && Ents.HasComponent<SleepingComponent>(sleeper); i++)
            Ticks(1);
        Assert.False(Ents.HasComponent<SleepingComponent>(sleeper));

        // It goes over to hug someone it is fond of.
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Hug] = 1f };
        var friend = Player("friend", -3f);
        Feels(crewlet, friend, 100f);
        Assert.True(TouchedWithin(Ents.EnsureComponent<InteractionPopupComponent>(friend)));

        // It sits down on a chair.
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Sit] = 1f };
        var chair = Spawn(null, 3f, -2f);
        Ents.AddComponent<StrapComponent>(chair);
        var buckle = Ents.EnsureComponent<BuckleComponent>(crewlet);
        for (var i = 0; i < 30 * 60 && !buckle.Buckled; i++)
            Ticks(1);
        Assert.Equal(chair, buckle.BuckledTo);

        // It climbs onto a table.
        Ents.RemoveComponent<BuckleComponent>(crewlet);
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Climb] = 1f };
        var table = Spawn(null, -2f, -3f);
        Ents.AddComponent<ClimbableComponent>(table);
        for (var i = 0; i < 30 * 60 && Sys<SharedTransformSystem>().GetWorldPosition(crewlet) != new Vector2(-2f, -3f); i++)
            Ticks(1);
        Assert.Equal(new Vector2(-2f, -3f), Sys<SharedTransformSystem>().GetWorldPosition(crewlet));

        // It repeats an emote it has seen.
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Mimic] = 1f };
        crewlet.Comp.Emotes.Add("Gasp");
        for (var i = 0; i < 30 * 60 && !Sys<SharedChatSystem>().Emotes.Any(e => e.Source == crewlet.Owner && e.Emote == "Gasp"); i++)
            Ticks(1);
        Assert.Contains(Sys<SharedChatSystem>().Emotes, e => e.Source == crewlet.Owner && e.Emote == "Gasp");
    }

    [Fact]
    public void IdleItDressesPickpocketsHuntsAndEats()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f, "MobHumanDressed");
        var inventory = Sys<InventorySystem>();
        Ticks(30 * 4);

        // It puts on a hat lying about.
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Dress] = 1f };
        var hat = Spawn(null, 3f, 2f);
        Ents.AddComponent<ItemComponent>(hat);
        Ents.AddComponent<ClothingComponent>(hat).Slots = SlotFlags.HEAD;
        for (var i = 0; i < 30 * 60 && !inventory.TryGetSlotEntity(crewlet, "head", out _); i++)
            Ticks(1);
        Assert.True(inventory.TryGetSlotEntity(crewlet, "head", out var worn) && worn == hat);

        // It steals the gloves off someone it dislikes (not one it keeps away from), who is warned, and wears them.
        (crewlet.Comp.IdleWeights, crewlet.Comp.KeepAwayRange) = (new() { [CrewletActivity.Pickpocket] = 1f }, 0f);
        var mark = Player("mark", X(crewlet) + 1f, "MobHumanDressed");
        var gloves = Spawn(null, 30f);
        Ents.AddComponent<ItemComponent>(gloves);
        Ents.AddComponent<ClothingComponent>(gloves).Slots = SlotFlags.GLOVES;
        Assert.True(inventory.TryEquip(mark, gloves, "gloves"));
        Feels(crewlet, mark, -30f);
        for (var i = 0; i < 30 * 60 && !inventory.TryGetSlotEntity(crewlet, "gloves", out _); i++)
            Ticks(1);
        Assert.True(inventory.TryGetSlotEntity(crewlet, "gloves", out worn) && worn == gloves);
        Assert.Contains(Sys<SharedPopupSystem>().Shown, p => p.Message.StartsWith("crewlet-pickpocket") && p.Recipients.SequenceEqual([mark]));
        Place(mark, 35f);

        // Hungry, it hunts down prey its whitelist names, strikes it dead and devours it.
        var hunger = Ents.AddComponent<HungerComponent>(crewlet);
        Sys<HungerSystem>().ModifyHunger(crewlet, -90f);
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Hunt] = 1f };
        crewlet.Comp.PreyWhitelist = new EntityWhitelist { Components = ["MobThresholds"] };
        var mouse = Spawn(null, X(crewlet) + 3f, 1f);
        Ents.AddComponent<MobStateComponent>(mouse);
        Ents.AddComponent<DamageableComponent>(mouse);
        Ents.AddComponent<MobThresholdsComponent>(mouse).Thresholds[FixedPoint2.New(5)] = MobState.Dead;
        for (var i = 0; i < 30 * 60 && Ents.EntityExists(mouse); i++)
            Ticks(1);
        Assert.False(Ents.EntityExists(mouse));
        Assert.Contains(Sys<SharedPopupSystem>().Shown, p => p.Message.StartsWith("crewlet-devour ("));
        Assert.Equal(60f, hunger.CurrentHunger);

        // Hungry again, it eats food lying near.
        crewlet.Comp.IdleWeights = new();
        Sys<HungerSystem>().ModifyHunger(crewlet, -50f);
        var food = Spawn(null, X(crewlet) - 3f);
        Ents.AddComponent<EdibleComponent>(food).Nutrition = 30f;
        for (var i = 0; i < 30 * 60 && Ents.EntityExists(food); i++)
            Ticks(1);
        Assert.False(Ents.EntityExists(food));
        Assert.Equal(40f, hunger.CurrentHunger);
    }

    [Fact]
    public void LearnsAVerbHabitFromTheOwnerAndRepeatsIt()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        var session = Server.Dependencies.Resolve<IPlayerManager>().Sessions.First(s => s.AttachedEntity == owner);
        var tables = new[] { Spawn(null, 3f, 2f), Spawn(null, 3f, -2f) };
        foreach (var table in tables)
            Ents.AddComponent<ClimbableComponent>(table);
        Ticks(30);

        // The owner climbs each table through its verb, in its sight.
        foreach (var table in tables)
        {
            Ents.EventBus.RaiseNetworkEventFromSession(new Content.Shared.Verbs.ExecuteVerbEvent(Ents.GetNetEntity(table), new Content.Shared.Verbs.AlternativeVerb { Text = "comp-climbable-verb-climb" }), session);
            Place(owner, 0f);
            Ticks(30 * 2);
        }
        Assert.Contains(crewlet.Comp.Habits, h => h.Learned && h.Key.Action == CrewletToolAction.Verb);

        // Left to itself, it climbs a table too.
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Habit] = 1f };
        bool OnTable() => tables.Any(t => Sys<SharedTransformSystem>().GetWorldPosition(crewlet) == Sys<SharedTransformSystem>().GetWorldPosition(t));
        for (var i = 0; i < 30 * 120 && !OnTable(); i++)
            Ticks(1);
        Assert.True(OnTable());
    }

    [Fact]
    public void TinkersWithTaughtUsesSigningPaperAndDrawingInCrayon()
    {
        Floor();
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        crewlet.Comp.IdleWeights = new();
        crewlet.Comp.ToolUses =
        [
            new CrewletToolUse { Action = CrewletToolAction.Sign, Taught = true, Tool = new() { Components = ["SignatureFontSelector"] }, Target = new() { Components = ["Paper"] } },
            new CrewletToolUse { Action = CrewletToolAction.Floor, Tool = new() { Components = ["Crayon"] } },
        ];
        var pen = Spawn("Pen", 0.5f);
        var paper = Spawn("Paper", 0.5f, 1f);
        Ticks(30);

        // The owner uses a pen on paper in its sight: the taught use is marked taught.
        Assert.True(Sys<SharedHandsSystem>().TryPickupAnyHand(owner, pen));
        Sys<SharedInteractionSystem>().UserInteraction(owner, Ents.GetComponent<TransformComponent>(paper).Coordinates, paper);
        Sys<SharedHandsSystem>().TryDrop(owner, pen);
        Assert.Contains(0, crewlet.Comp.TaughtUses);

        // Tinkering, it signs the paper in its own name, and picks a crayon drawing.
        var crayon = Spawn("Crayon", 2f, -1f);
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Tinker] = 1f };
        var sheet = Ents.GetComponent<Content.Shared.Paper.PaperComponent>(paper);
        var drawing = Ents.GetComponent<Content.Shared.Crayon.CrayonComponent>(crayon);
        for (var i = 0; i < 30 * 120 && sheet.StampedBy.Count == 0; i++)
            Ticks(1);
        Assert.Contains(sheet.StampedBy, s => s.StampedName == Ents.GetComponent<MetaDataComponent>(crewlet).EntityName);
        Sys<SharedHandsSystem>().TryDrop(crewlet.Owner, pen);
        Place(pen, 30f);
        for (var i = 0; i < 30 * 120 && drawing.SelectedState == ""; i++)
            Ticks(1);
        Assert.Equal("Smiley", drawing.SelectedState);
    }

    [Fact]
    public void LearnsVendingFromTheOwnerAndVends()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        var machines = new[] { Spawn("VendingMachineCola", 3f, 2f), Spawn("VendingMachineCola", 3f, -2f) };
        crewlet.Comp.ExpendableTargets = new() { Components = ["VendingMachine"] };
        Ticks(30);

        // The owner buys from each vending machine in its sight; left to itself, it vends too.
        foreach (var machine in machines)
        {
            Sys<SharedInteractionSystem>().InteractionActivate(owner, machine);
            Ticks(30 * 2);
        }
        Assert.Contains(crewlet.Comp.Habits, h => h.Learned && h.Key.Action == CrewletToolAction.Vend);
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Habit] = 1f };
        for (var i = 0; i < 30 * 120 && !Spawned("DrinkColaCan").Any(); i++)
            Ticks(1);
        Assert.Single(Spawned("DrinkColaCan"));
    }

    [Fact]
    public void LearnsAWindowPressFromTheOwnerAndPressesIt()
    {
        var owner = Player("owner");
        var session = Server.Dependencies.Resolve<IPlayerManager>().Sessions.First(s => s.AttachedEntity == owner);
        var crewlet = Crewlet(owner, 1f);
        var cabinets = new[] { Spawn("PolybiusArcade", 3f, 2f), Spawn("PolybiusArcade", 3f, -2f) };
        crewlet.Comp.UiMessages = ["PolybiusArcadePlayMessage"];
        Ticks(30);

        // The owner opens each cabinet and presses play in its sight; left to itself, it presses play too.
        foreach (var cabinet in cabinets)
        {
            Sys<SharedInteractionSystem>().InteractionActivate(owner, cabinet);
            Ents.EventBus.RaiseNetworkEventFromSession(new BoundUIWrapMessage(Ents.GetNetEntity(cabinet), new Content.Omu.Shared.Arcade.PolybiusArcadePlayMessage(), Content.Omu.Shared.Arcade.PolybiusArcadeUiKey.Key), session);
            Ticks(30 * 2);
        }
        Assert.Contains(crewlet.Comp.Habits, h => h.Learned && h.Key.Action == CrewletToolAction.Press);
        crewlet.Comp.IdleWeights = new() { [CrewletActivity.Habit] = 1f };
        bool Pressed() => Sys<SharedPopupSystem>().Shown.Any(p => p.Message == "polybius-arcade-play-popup" && p.Recipients.SequenceEqual([crewlet.Owner]));
        for (var i = 0; i < 30 * 120 && !Pressed(); i++)
            Ticks(1);
        Assert.True(Pressed());
    }

    [Fact]
    public void LearnsACastAtACuffedPersonAndCastsItAsAReflex()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner, 1f);
        crewlet.Comp.IdleWeights = new();
        var prisoner = Spawn("MobHuman", 3f, 1f);
        Ents.AddComponent<CuffableComponent>(prisoner).CuffedHandCount = 2;
        // The plainest handler of the action's event: it marks the cast handled, so the action is performed.
        var casts = new List<(EntityUid, EntityUid, CrewletActivity?)>();
        Ents.Bus.SubscribeDirected(typeof(CrewletBrainTests), typeof(MobStateComponent), (EntityUid uid, IComponent? _, ref Content.Velrivo.Shared.FloorGoblin.StealShoesEvent ev) =>
        {
            ev.Handled = true;
            casts.Add((ev.Performer, ev.Target, (Ents.TryGetComponent(uid, out CrewletBrainComponent? b) ? b.Activity : (CrewletActivity?) null)));
        }, null, null);
        var actions = Sys<Content.Shared.Actions.SharedActionsSystem>();
        var spell = actions.AddAction(owner, "ActionStealShoes")!.Value;
        Ticks(30);

        // The owner casts it twice at the cuffed person in its sight; the crewlet then casts it at them as a reflex.
        for (var i = 0; i < 2; i++)
        {
            actions.SetEventTarget(spell, prisoner);
            actions.PerformAction(owner, actions.GetAction(spell)!.Value);
            Ticks(30 * 2);
        }
        Assert.Contains(crewlet.Comp.Habits, h => h.Learned && h.Key.Action == CrewletToolAction.Cast && (h.Facts & CrewletFacts.Cuffed) != 0);
        for (var i = 0; i < 30 * 120 && casts.Count < 3; i++)
            Ticks(1);
        Assert.Equal((crewlet.Owner, prisoner, CrewletActivity.Reflex), casts.Last());
    }
}
