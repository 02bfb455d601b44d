/*
 * Exercises the crewlet systems on a booted server by raising the same events that interaction,
 * chemistry, damage, eating and chat raise, then reading components, recorded popups, admin log
 * entries and chat records. Helpers build the world: players are humans with a connected session
 * and a hand-built mind, grids are square plating floors, and a crewlet is copied from a freshly
 * minded template through TryCreate. Time is advanced with Ticks, which these tests count at
 * thirty to a second. Damage to a crewlet passes its protection first, which takes 10 blunt down
 * to 8.
 */
using System.Numerics;
using Content.Host;
using Content.Omu.Server.Crewlet;
using Content.Omu.Shared.Crewlet;
using Content.Server.Administration.Logs;
using Content.Server.Anomaly;
using Content.Server.Anomaly.Components;
using Content.Server.Chat.Managers;
using Content.Server.Chat.Systems;
using Content.Server.GameTicking;
using Content.Server.Ghost.Roles.Components;
using Content.Server.NPC.HTN;
using Content.Server.Power.Components;
using Content.Shared.Administration.Logs;
using Content.Shared.Animals.Components;
using Content.Shared.Chat;
using Content.Shared.Chemistry;
using Content.Shared.Chemistry.Components;
using Content.Shared.Chemistry.EntitySystems;
using Content.Shared.Chemistry.Events;
using Content.Shared.Chemistry.Reagent;
using Content.Shared.Cloning.Events;
using Content.Shared.Clothing.Components;
using Content.Shared.CombatMode;
using Content.Shared.Containers.ItemSlots;
using Content.Shared.Damage;
using Content.Shared.Damage.Components;
using Content.Shared.Damage.Systems;
using Content.Shared.DoAfter;
using Content.Shared.EntityEffects;
using Content.Shared.Examine;
using Content.Shared.GameTicking;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Interaction;
using Content.Shared.Inventory;
using Content.Shared.Jittering;
using Content.Shared.Maps;
using Content.Shared.Mind;
using Content.Shared.Mind.Components;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Components;
using Content.Shared.Mobs.Systems;
using Content.Shared.Movement.Components;
using Content.Shared.Movement.Systems;
using Content.Shared.NPC;
using Content.Shared.NameIdentifier;
using Content.Shared.Nutrition;
using Content.Shared.Physics;
using Content.Shared.Polymorph;
using Content.Shared.Popups;
using Content.Shared.Research.Components;
using Content.Shared.Roles.Components;
using Content.Shared.SSDIndicator;
using Content.Shared.Silicons.Borgs.Components;
using Content.Shared.Station.Components;
using Content.Shared.Tag;
using Content.Shared._EinsteinEngines.Language.Components;
using Content.Velrivo.Maths.FixedPoint;
using Robust.Server.Player;
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Network;
using Robust.Shared.Physics.Components;
using Robust.Shared.Player;

namespace Content.Tests;

/// <summary>Crewlets (006 Crewlet, the omen event): creation, body, gestation, reputation, merge and speech in a booted server.</summary>
public sealed class CrewletTests : ServerTest
{
    /// <summary>A human played by a connected player, with a mind.</summary>
    private EntityUid Player(string name = "player", float x = 0f)
    {
        // The float is handed to Spawn along with the prototype; nearby players get 1 or 2, and
        // distant ones 50.
        var mob = Spawn("MobHuman", x);
        // The concrete manager connects and attaches a session, and Mind then ties the body to
        // that session's user id.
        var players = (PlayerManager) Server.Dependencies.Resolve<IPlayerManager>();
        var session = players.Connect(new NetUserId(Guid.NewGuid()), name);
        players.JoinGame(session);
        players.SetAttachedEntity(session, mob);
        Mind(mob, name, session);
        return mob;
    }

    /// <summary>Gives a body a player's mind.</summary>
    private void Mind(EntityUid mob, string name, ICommonSession? session = null)
    {
        // Without a session, a new one is connected but never joined or attached; only its user id
        // is used.
        session ??= ((PlayerManager) Server.Dependencies.Resolve<IPlayerManager>()).Connect(new NetUserId(Guid.NewGuid()), name);
        // The mind is a bare entity. Its MindComponent and the body's MindContainerComponent are
        // filled in by hand, giving the two links the crewlet systems read.
        var mind = Ents.Spawn(null);
        Ents.AddComponent<MindComponent>(mind).UserId = session.UserId;
        Ents.GetComponent<MindComponent>(mind).OwnedEntity = mob;
        Ents.EnsureComponent<MindContainerComponent>(mob).Mind = mind;
    }

    private MapCoordinates Where(EntityUid uid) => Sys<SharedTransformSystem>().GetMapCoordinates(uid);

    /// <summary>A square grid of plating, <paramref name="size"/> tiles a side.</summary>
    private (EntityUid Grid, MapGridComponent Tiles) Grid(int size)
    {
        // An entity with no prototype becomes a grid by adding the component and filling size by
        // size tiles of plating; positions like 2.5, 2.5 then sit in tile (2, 2).
        var grid = Spawn();
        var tiles = Ents.AddComponent<MapGridComponent>(grid);
        var floor = new Tile(Server.Prototypes.Index<ContentTileDefinition>("Plating").TileId);
        for (var x = 0; x < size; x++)
            for (var y = 0; y < size; y++)
                tiles.Tiles[new Vector2i(x, y)] = floor;
        return (grid, tiles);
    }

    private void Place(EntityUid uid, EntityUid parent, float x, float y)
        => Sys<SharedTransformSystem>().SetCoordinates(uid, new EntityCoordinates(parent, x, y));

    private List<Popup> Popups => Sys<SharedPopupSystem>().Shown;

    /// <summary>
    /// Cast to the concrete log manager to read the entries it keeps.
    /// </summary>
    private AdminLogManager Logs => (AdminLogManager) Server.Dependencies.Resolve<IAdminLogManager>();

    private string Name(EntityUid uid) => Ents.GetComponent<MetaDataComponent>(uid).EntityName;

    /// <summary>
    /// Null when the person owns no crewlet component, which the tests rely on before a crewlet
    /// hatches.
    /// </summary>
    private EntityUid? CrewletOf(EntityUid owner)
        => Ents.TryGetComponent(owner, out CrewletOwnerComponent? links) ? links.Crewlets.FirstOrDefault() : null;

    /// <summary>A crewlet copied from a fresh player's body, owned by <paramref name="owner"/>.</summary>
    private EntityUid Crewlet(EntityUid owner, string proto = "MobHuman", float x = 0f)
    {
        // The template needs a player's mind, since CanCreate refuses mindless bodies; the copy is
        // made at the template's map position.
        var template = Spawn(proto, x);
        Mind(template, "template");
        Assert.True(Sys<CrewletSystem>().TryCreate(template, owner, Where(template), out var crewlet));
        return crewlet.Value;
    }

    private DamageSpecifier Blunt(int amount) => new() { DamageDict = { ["Blunt"] = FixedPoint2.New(amount) } };

    /// <summary>
    /// An entity queued for deletion still exists until the queue is processed, so it counts as
    /// gone here.
    /// </summary>
    private bool Alive(EntityUid uid) => Ents.EntityExists(uid) && !Ents.IsQueuedForDeletion(uid);

    [Fact]
    public void SeededHostHatchesACrewletOwnedByTheSeederWhoseOpinionMoves()
    {
        var host = Player("host");
        var seeder = Player("seeder", 1f);
        var core = Spawn("CrewletCore", 1f);
        // The core must be in hand so the clicks below use it on their target.
        Assert.True(Sys<SharedHandsSystem>().TryPickupAnyHand(seeder, core));
        var interaction = Sys<SharedInteractionSystem>();
        // A fresh human without a mind is refused before any do-after starts, so no popup appears.
        interaction.UserInteraction(seeder, Ents.GetComponent<TransformComponent>(host).Coordinates, Spawn("MobHuman"));
        Assert.Empty(Popups);                                          // no player's mind: refused
        interaction.UserInteraction(seeder, Ents.GetComponent<TransformComponent>(host).Coordinates, host);
        Assert.Contains(Popups, p => p.Message.StartsWith("crewlet-seed-start-user") && p.Recipients.Contains(seeder));
        Assert.Contains(Popups, p => p.Message.StartsWith("crewlet-seed-start-target") && p.Recipients.Contains(host));

        Ticks(30 * 5 + 2);                                              // the do-after, then the omen
        // Once the do-after ends, the core is used up, the seeding is announced and logged, and a
        // glow is parented to the host while the warning is still to come.
        Assert.False(Alive(core));
        Assert.Contains(Popups, p => p.Message.StartsWith("crewlet-seed ("));
        Assert.Contains(Logs.Entries, e => e.Message.Contains("seeded a crewlet"));
        Assert.Contains(Ents.GetComponent<TransformComponent>(host).Children, c => Ents.GetComponent<MetaDataComponent>(c).EntityPrototype?.ID == "CrewletOmenGlow");
        Assert.DoesNotContain(Popups, p => p.Message == "crewlet-omen-warning");
        // About three seconds later, the host gets the warning both as a popup and as a private
        // chat message, but no crewlet exists yet.
        Ticks(30 * 3);
        Assert.Contains(Popups, p => p.Message == "crewlet-omen-warning" && p.Recipients.Contains(host));
        Assert.Contains(((ChatManager) Server.Dependencies.Resolve<IChatManager>()).Private, p => p.Message == "crewlet-omen-warning");
        Assert.Null(CrewletOf(seeder));
        // After five more seconds, gestation has ended, and the crewlet belongs to the seeder with
        // the host as its template.
        Ticks(30 * 5);

        Assert.False(Ents.HasComponent<ActiveCrewletGestationComponent>(host));
        var crewlet = CrewletOf(seeder) ?? throw new Xunit.Sdk.XunitException("no crewlet hatched");
        var comp = Ents.GetComponent<CrewletComponent>(crewlet);
        Assert.Equal(seeder, comp.CrewletOwner);
        Assert.Equal(host, comp.Template);
        Assert.Contains(Logs.Entries, e => e.Message.Contains(" grew "));

        // A hug through a bare-hand click raises its opinion; a punch lowers it.
        Sys<SharedInteractionSystem>().UserInteraction(seeder, Ents.GetComponent<TransformComponent>(crewlet).Coordinates, crewlet);
        var hugged = Sys<CrewletReputationSystem>().GetOpinion(crewlet, seeder);
        Assert.True(hugged > 0f);

        var punch = new DamageSpecifier { DamageDict = { ["Blunt"] = FixedPoint2.New(10) } };
        // Damage with the seeder as origin drops the seeder's opinion below its value after the
        // hug.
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

        var vetoed = Player("vetoed");
        // The handler is directed at MetaDataComponent, which every entity carries, and cancels
        // only for the vetoed body; the |= keeps a cancel made by any other handler.
        Ents.Bus.SubscribeDirected(typeof(CrewletTests), typeof(MetaDataComponent),
            (EntityUid uid, IComponent? _, ref CloningAttemptEvent ev) => ev.Cancelled |= uid == vetoed, null, null);
        Assert.False(crewlets.CanCreate(vetoed));                  // a clone vetoed
        // The veto is per body, so another player can still be copied.
        Assert.True(crewlets.CanCreate(player));
    }

    [Fact]
    public void TryCreateCopiesAPersonOrAFreshBorgChassisWithTheKit()
    {
        var crewlets = Sys<CrewletSystem>();
        var owner = Player("owner");
        var person = Player("person");
        Sys<MetaDataSystem>().SetEntityName(person, "The Great-Engine Smith");
        // The owner link is kept on both sides: the crewlet names its owner, and the owner's list
        // holds the crewlet.
        Assert.True(crewlets.TryCreate(person, owner, Where(person), out var copy));

        var comp = Ents.GetComponent<CrewletComponent>(copy.Value);
        Assert.Equal(owner, comp.CrewletOwner);
        Assert.Contains(copy.Value, Ents.GetComponent<CrewletOwnerComponent>(owner).Crewlets);
        // From the full name The Great-Engine Smith, the copy takes the short name Great for its
        // name and accent, while the description quotes the full name.
        Assert.Equal("crewlet-name (name: Great)", Name(copy.Value));
        Assert.Equal("crewlet-description (name: The Great-Engine Smith)", Ents.GetComponent<MetaDataComponent>(copy.Value).EntityDescription);
        Assert.Equal("Great", Ents.GetComponent<CrewletAccentComponent>(copy.Value).Name);
        // The copy also gets door bumping, the crewlet protection, the basic language, fixtures
        // scaled to 0.85, an NPC brain and no SSD indicator.
        Assert.Contains("DoorBumpOpener", Ents.GetComponent<TagComponent>(copy.Value).Tags.Select(t => t.Id));
        Assert.Contains("CrewletProtection", Ents.GetComponent<DamageProtectionBuffComponent>(copy.Value).Modifiers.Keys.Select(k => k.Id));
        Assert.Equal("TauCetiBasic", Ents.GetComponent<LanguageSpeakerComponent>(copy.Value).CurrentLanguage?.Id);
        Assert.Equal(0.85f, Ents.GetComponent<PhysicsComponent>(copy.Value).FixtureScale, 3);
        Assert.True(Ents.HasComponent<HTNComponent>(copy.Value));
        Assert.False(Ents.HasComponent<SSDIndicatorComponent>(copy.Value));

        // A borg is a fresh chassis of its prototype: no cell, no transponder, walking at its sprint speed.
        var borg = Spawn("BorgChassisGeneric");
        Mind(borg, "borg");
        // The source borg holds a power cell, so an empty cell slot on the copy shows it is built
        // fresh from the prototype.
        Assert.NotNull(Ents.GetComponent<ItemSlotsComponent>(borg).Slots["cell_slot"].Item);
        Assert.True(crewlets.TryCreate(borg, owner, Where(borg), out var chassis));
        Assert.Null(Ents.GetComponent<ItemSlotsComponent>(chassis.Value).Slots["cell_slot"].Item);
        Assert.False(Ents.HasComponent<BorgTransponderComponent>(chassis.Value));
        Assert.False(Ents.HasComponent<NameIdentifierComponent>(chassis.Value));
        Assert.False(Ents.HasComponent<GhostRoleComponent>(chassis.Value));
        Assert.True(Ents.HasComponent<CrewletReputationComponent>(chassis.Value));
        var move = Ents.GetComponent<MovementSpeedModifierComponent>(chassis.Value);
        // Walk speed is raised to the sprint speed.
        Assert.Equal(move.BaseSprintSpeed, move.BaseWalkSpeed);
        // Both copies now sit in the one owner's list.
        Assert.Equal(2, Ents.GetComponent<CrewletOwnerComponent>(owner).Crewlets.Count);
    }

    [Fact]
    public void OwnerLinksStayInSyncBothWays()
    {
        var crewlets = Sys<CrewletSystem>();
        var (a, b) = (Player("a"), Player("b", 1f));
        var first = Spawn();
        var second = Spawn();
        var firstComp = Ents.AddComponent<CrewletComponent>(first);
        var secondComp = Ents.AddComponent<CrewletComponent>(second);

        crewlets.SetOwner((first, firstComp), a);
        // Moving the crewlet to a second owner removes the first owner's CrewletOwnerComponent
        // once its list is empty.
        crewlets.SetOwner((first, firstComp), b);
        Assert.False(Ents.HasComponent<CrewletOwnerComponent>(a));
        crewlets.SetOwner((second, secondComp), b);
        // Sorted before comparing, so only membership is checked.
        Assert.Equal([first, second], Ents.GetComponent<CrewletOwnerComponent>(b).Crewlets.Order());

        // Deleting a crewlet drops it from its owner's list, and deleting the owner clears the
        // remaining crewlet's link.
        Ents.DeleteEntity(first);
        Assert.Equal([second], Ents.GetComponent<CrewletOwnerComponent>(b).Crewlets);
        Ents.DeleteEntity(b);
        Assert.Null(secondComp.CrewletOwner);
    }

    [Fact]
    public void FlareFleshesFreeFloorAndTheFleshFormPasses()
    {
        var (grid, tiles) = Grid(5);
        var crewlet = Crewlet(Player());
        // The crewlet and an impassable wall share the centre tile (2, 2) of a 5 by 5 grid.
        Place(crewlet, grid, 2.5f, 2.5f);
        var wall = Spawn();
        Place(wall, grid, 2.5f, 2.5f);
        Ents.AddComponent<PhysicsComponent>(wall).CollisionLayer = (int) CollisionGroup.Impassable;

        Sys<CrewletSystem>().Flare(crewlet);

        var flesh = Server.Prototypes.Index<ContentTileDefinition>("FloorFlesh").TileId;
        var fleshed = tiles.Tiles.Where(t => t.Value.TypeId == flesh).Select(t => t.Key).ToList();
        // Only free floor within one tile of the crewlet turns to flesh: four tiles here, never
        // the blocked centre.
        Assert.Equal(4, fleshed.Count);
        Assert.DoesNotContain(new Vector2i(2, 2), fleshed);                                    // blocked
        Assert.All(fleshed, t => Assert.True(Math.Abs(t.X - 2) <= 1 && Math.Abs(t.Y - 2) <= 1)); // within range
        Assert.Contains(Ents.GetEntities(), e => Ents.GetComponent<MetaDataComponent>(e).EntityPrototype?.ID == "CrewletFlare");

        // A refreshed form replaces the one before; it passes when its time is up.
        Sys<CrewletSystem>().FleshForm(crewlet, "CrewletFleshForm", TimeSpan.FromSeconds(1));
        var before = Ents.GetComponent<CrewletFleshFormComponent>(crewlet).Form!.Value;
        Sys<CrewletSystem>().FleshForm(crewlet, "CrewletFleshForm", TimeSpan.FromSeconds(1));
        var form = Ents.GetComponent<CrewletFleshFormComponent>(crewlet).Form!.Value;
        Assert.Equal(crewlet, Ents.GetComponent<TransformComponent>(form).ParentUid);
        // The old form is gone after one tick; the new one passes about a second later, and the
        // component goes with it.
        Ticks(1);
        Assert.False(Alive(before));
        Assert.True(Alive(form));
        Ticks(31);
        Assert.False(Alive(form));
        Assert.False(Ents.HasComponent<CrewletFleshFormComponent>(crewlet));
    }

    [Fact]
    public void RegenerationHealsOnlyInAllowedStates()
    {
        var crewlet = Crewlet(Player());
        var damage = Sys<DamageableSystem>();
        damage.TryChangeDamage(crewlet, Blunt(10));
        Assert.Equal(8, Ents.GetComponent<DamageableComponent>(crewlet).TotalDamage.Int());    // its protection
        // About a second of ticks heals one point while the crewlet lives.
        Ticks(31);
        Assert.Equal(7, Ents.GetComponent<DamageableComponent>(crewlet).TotalDamage.Int());

        // A dead crewlet is not healed.
        Ents.GetComponent<MobStateComponent>(crewlet).CurrentState = MobState.Dead;
        Ticks(31);
        Assert.Equal(7, Ents.GetComponent<DamageableComponent>(crewlet).TotalDamage.Int());
    }

    [Fact]
    public void DeathMeltsACrewletThatDropsEverythingUnlessRevived()
    {
        var crewlet = Crewlet(Player(), "MobHumanDressed");
        // A bare entity made into head clothing and force-equipped, plus a held item, checks what
        // the melt drops.
        var hat = Spawn();
        Ents.AddComponent<ClothingComponent>(hat).Slots = SlotFlags.HEAD;
        Assert.True(Sys<InventorySystem>().TryEquip(crewlet, hat, "head", force: true));
        var held = Spawn();
        Assert.True(Sys<SharedHandsSystem>().TryPickupAnyHand(crewlet, held));
        var states = Sys<MobStateSystem>();

        // Death starts the melt with jitter, and revival before it finishes removes the melt.
        states.ChangeMobState(crewlet, MobState.Dead);
        Assert.True(Ents.HasComponent<CrewletMeltingComponent>(crewlet));
        Assert.True(Ents.HasComponent<JitteringComponent>(crewlet));
        states.ChangeMobState(crewlet, MobState.Alive);                 // revived: no melt
        Assert.False(Ents.HasComponent<CrewletMeltingComponent>(crewlet));

        states.ChangeMobState(crewlet, MobState.Dead);
        // Eleven seconds after a second death, the crewlet is deleted. The hat and the held item
        // survive, no longer parented to it, and throes, melt and a scream sound have been
        // produced.
        Ticks(30 * 11);
        Assert.False(Alive(crewlet));
        Assert.True(Alive(hat) && Alive(held));
        Assert.NotEqual(crewlet, Ents.GetComponent<TransformComponent>(hat).ParentUid);
        Assert.NotEqual(crewlet, Ents.GetComponent<TransformComponent>(held).ParentUid);
        var spawned = Ents.GetEntities().Select(e => Ents.GetComponent<MetaDataComponent>(e).EntityPrototype?.ID).ToList();
        Assert.Contains("CrewletThroes", spawned);
        Assert.Contains("CrewletMelt", spawned);
        Assert.Contains(Sys<SharedAudioSystem>().Played, p => p.Sound is SoundPathSpecifier { Path: "/Audio/Voice/Crewlet/scream.ogg" });
    }

    [Fact]
    public void AMindlessCrewletFallsQuietAfterItsScreamLimit()
    {
        // The copy has no mind of its own, unlike its template.
        var crewlet = Crewlet(Player());
        var chat = Sys<ChatSystem>();
        int Screams() => chat.Emotes.Count(e => e.Source == crewlet && e.Emote == "Scream");
        // Hits are spread 70 ticks apart. Of six, only five bring a scream, after which the Scream
        // emote is refused while others still work.
        Ticks(70);
        for (var i = 0; i < 6; i++)
        {
            Sys<DamageableSystem>().TryChangeDamage(crewlet, Blunt(1));
            Ticks(70);
        }

        Assert.Equal(5, Screams());
        Assert.False(chat.TryEmoteWithChat(crewlet, "Scream"));
        Assert.True(chat.TryEmoteWithChat(crewlet, "Gasp"));
    }

    [Fact]
    public void NpcRecoveryRestoresTheBrainOfAMindlessCrewletOnly()
    {
        var crewlet = Crewlet(Player());
        var played = Crewlet(Player("other"));
        // Giving this copy a mind makes it a played crewlet, which recovery must leave alone.
        Mind(played, "played");
        foreach (var uid in new[] { crewlet, played })
        {
            // Both lose their NPC brain and active marker; after about 61 seconds, only the
            // mindless one has them back.
            Ents.RemoveComponent<HTNComponent>(uid);
            Ents.RemoveComponent<ActiveNPCComponent>(uid);
        }

        Ticks(30 * 61);

        Assert.True(Ents.HasComponent<HTNComponent>(crewlet) && Ents.HasComponent<ActiveNPCComponent>(crewlet));
        Assert.False(Ents.HasComponent<HTNComponent>(played));
    }

    [Fact]
    public void BloodLedgerCreditsInjectorsAndAFullDoseHatchesForTheOneAtTheDose()
    {
        var host = Player("host");
        var (a, b) = (Player("a", 1f), Player("b", 2f));
        var solutions = Sys<SharedSolutionContainerSystem>();
        Assert.True(solutions.TryGetSolution(host, "bloodstream", out var blood));
        // The before-inject event tells the host who is injecting, so reagent added in the same
        // tick is credited to that user; with no user, the event is skipped.
        void Inject(EntityUid? by, int amount)
        {
            if (by is { } user)
                Ents.EventBus.RaiseLocalEvent(host, new TargetBeforeInjectEvent(user, Spawn(), host));
            solutions.TryAddReagent(blood.Value, "CrewletSpores", amount);
        }
        // The reagent's single metabolism effect is applied by hand here, so the test does not
        // wait on metabolism.
        var effect = Server.Prototypes.Index<ReagentPrototype>("CrewletSpores").Metabolisms!.Values.Single().Effects.Single();
        var gestation = () => Ents.GetComponent<CrewletGestationComponent>(host);

        Inject(a, 5);
        Sys<SharedEntityEffectsSystem>().TryApplyEffect(host, effect);       // below a dose: nothing
        Assert.False(Ents.HasComponent<ActiveCrewletGestationComponent>(host));
        // Two injections by one user in one tick merge into a single delivery of 10.
        Inject(b, 6);
        Inject(b, 4);
        // The tick ends that injector's claim, so the next 3 units are credited to the host
        // itself.
        Ticks(1);
        Inject(null, 3);                                                       // no injection this tick: the host's
        Assert.Equal([(a, 5), (b, 10), (host, 3)], gestation().Deliveries.Select(d => (d.Deliverer, d.Amount.Int())));
        // Removing 4 takes from the oldest delivery first: the first injector's 5 drops to 1.
        solutions.RemoveReagent(blood.Value, "CrewletSpores", 4);             // the oldest washes out first
        Assert.Equal([(a, 1), (b, 10), (host, 3)], gestation().Deliveries.Select(d => (d.Deliverer, d.Amount.Int())));

        // At a full dose, the effect clears every spore and the ledger and records one hatch,
        // credited to the second injector; eight seconds later, that injector owns the crewlet.
        Sys<SharedEntityEffectsSystem>().TryApplyEffect(host, effect);
        Assert.Equal(0, blood.Value.Comp.Solution.GetTotalPrototypeQuantity("CrewletSpores").Int());
        Assert.Empty(gestation().Deliveries);
        Assert.Equal(b, Assert.Single(gestation().Hatches).Owner);
        Ticks(30 * 8);
        Assert.NotNull(CrewletOf(b));
    }

    private float Opinion(EntityUid crewlet, EntityUid person) => Sys<CrewletReputationSystem>().GetOpinion(crewlet, person);

    /// <summary>A finished feeding do-after, then the food going in, as eating raises them.</summary>
    private void Feed(EntityUid crewlet, EntityUid by, string reagent)
    {
        // The do-after has the feeder as user and the crewlet as target, and the ingesting event
        // after it carries 5 units of the reagent, in the order eating raises them.
        var eaten = new EatingDoAfterEvent();
        eaten.DoAfter = new DoAfter(new DoAfterId(by, 0), new DoAfterArgs(Ents, by, TimeSpan.Zero, eaten, crewlet, crewlet), TimeSpan.Zero, default);
        Ents.EventBus.RaiseLocalEvent(crewlet, eaten);
        var ingesting = new IngestingEvent(Spawn(), new Solution(reagent, FixedPoint2.New(5)), true);
        Ents.EventBus.RaiseLocalEvent(crewlet, ref ingesting);
    }

    /// <summary>An injection as an injector gives it: the target is told first, then the reagent reacts.</summary>
    private void Treat(EntityUid crewlet, EntityUid by, string reagent)
    {
        // The medic is named before the reaction, so the reaction is credited to that user.
        Ents.EventBus.RaiseLocalEvent(crewlet, new TargetBeforeInjectEvent(by, Spawn(), crewlet));
        Ents.EventBus.RaiseLocalEvent(crewlet, new ReactionEntityEvent(ReactionMethod.Injection, new Solution(reagent, FixedPoint2.New(5)))
            { Reagent = Server.Prototypes.Index<ReagentPrototype>(reagent) });
    }

    private void Shove(EntityUid crewlet, EntityUid by) => Ents.EventBus.RaiseLocalEvent(crewlet, new DisarmedEvent(crewlet, by));

    [Fact]
    public void OpinionsFollowFeedingInjectionsShovesHarmAndTheOwnerHurt()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner);
        var reasons = new List<CrewletOpinionReason>();
        // Every reason is recorded as opinions change; the last check compares their distinct
        // values in first-seen order.
        Ents.Bus.SubscribeDirected(typeof(CrewletTests), typeof(MetaDataComponent),
            (EntityUid uid, IComponent? _, ref CrewletOpinionChangedEvent ev) => reasons.Add(ev.Reason), null, null);
        var (feeder, medic, shover, hurter, attacker) = (Player("f"), Player("m"), Player("s"), Player("h"), Player("a"));

        Feed(crewlet, feeder, "Water");
        // Water fed by hand gives 8.
        Assert.Equal(8f, Opinion(crewlet, feeder));
        Feed(crewlet, feeder, "Toxin");                                   // harmful food: a loss, never the bonus
        // From 8, harmful food takes 12 off.
        Assert.Equal(-4f, Opinion(crewlet, feeder));
        Treat(crewlet, medic, "Bicaridine");
        // Medicine by injection gives 6. The same medic's toxin takes 12 off, to -6, and one shove
        // costs 8.
        Assert.Equal(6f, Opinion(crewlet, medic));
        Treat(crewlet, medic, "Bicaridine");                              // medicine again too soon: nothing
        Assert.Equal(6f, Opinion(crewlet, medic));
        Treat(crewlet, medic, "Toxin");
        Assert.Equal(-6f, Opinion(crewlet, medic));
        Shove(crewlet, shover);
        Assert.Equal(-8f, Opinion(crewlet, shover));

        var damage = Sys<DamageableSystem>();
        damage.TryChangeDamage(crewlet, Blunt(10), origin: hurter);          // 8 after its protection
        damage.TryChangeDamage(crewlet, Blunt(2), origin: hurter);           // the same tick: the hits add up
        // Hits within one tick are summed: 8 and 1.6 after protection make 9.6 damage, bringing
        // the opinion to -14.4.
        Assert.Equal(-14.4f, Opinion(crewlet, hurter), 3);
        Ticks(1);
        // A heal from the same person in a later tick is 3.2 after protection and raises the
        // opinion by 1.6.
        damage.TryChangeDamage(crewlet, Blunt(-4), origin: hurter);
        Assert.Equal(-12.8f, Opinion(crewlet, hurter), 2);                  // a heal of 3.2 after its protection

        var reputation = Sys<CrewletReputationSystem>();
        reputation.OwnerHurt(crewlet, owner, attacker, 10f);                 // the first hit only primes
        Assert.Equal(0f, Opinion(crewlet, attacker));
        Ticks(1);
        // Hurting the owner again in a later tick costs the attacker 10.
        reputation.OwnerHurt(crewlet, owner, attacker, 10f);
        Assert.Equal(-10f, Opinion(crewlet, attacker));

        Assert.Equal([CrewletOpinionReason.Fed, CrewletOpinionReason.FedPoison, CrewletOpinionReason.Treated, CrewletOpinionReason.Poisoned,
            CrewletOpinionReason.Shoved, CrewletOpinionReason.Hurt, CrewletOpinionReason.Healed, CrewletOpinionReason.OwnerHurt], reasons.Distinct());
    }

    [Fact]
    public void OpinionsDecayClampShowOnExamineAndMoveTheOwnership()
    {
        var owner = Player("owner");
        var crewlet = Crewlet(owner);
        var (liked, hated, far) = (Player("l", 1f), Player("h", 2f), Player("far", 50f));
        var interaction = Sys<SharedInteractionSystem>();
        // A hug, water and medicine add up to 18, so the hug alone gives 4.
        void Befriend(EntityUid person)
        {
            interaction.UserInteraction(person, Ents.GetComponent<TransformComponent>(crewlet).Coordinates, crewlet);
            Feed(crewlet, person, "Water");
            Treat(crewlet, person, "Bicaridine");
        }

        Befriend(liked);
        Assert.Equal(18f, Opinion(crewlet, liked));
        Ticks(30 * 30);
        Assert.Equal(17f, Opinion(crewlet, liked), 1);                      // two a minute fade
        // Ten toxin injections would take 120 off, but the opinion is clamped at -100.
        for (var i = 0; i < 10; i++)
            Treat(crewlet, hated, "Toxin");
        Assert.Equal(-100f, Opinion(crewlet, hated));

        // Examine text goes only to people near the crewlet; the player spawned at 50 gets none.
        string[] Examine(EntityUid who)
        {
            var ev = new ExaminedEvent(crewlet, who, true);
            Ents.EventBus.RaiseLocalEvent(crewlet, ev);
            return ev.Markup.ToArray();
        }
        Assert.Contains("crewlet-examine-likes", Assert.Single(Examine(liked)));
        Assert.Contains("crewlet-examine-hates", Assert.Single(Examine(hated)));
        Assert.Empty(Examine(far));

        // At the threshold the owner is left for the best-liked one near, else the nearest stranger, else no one.
        for (var i = 0; i < 4; i++)
            Shove(crewlet, owner);
        // Four shoves take the owner to -32, and the crewlet stays; the fifth, at -40, crosses the
        // threshold, and it goes to the best-liked person near.
        Assert.Equal(owner, Ents.GetComponent<CrewletComponent>(crewlet).CrewletOwner);
        Shove(crewlet, owner);
        Assert.Equal(liked, Ents.GetComponent<CrewletComponent>(crewlet).CrewletOwner);
        Assert.Contains(Popups, p => p.Message.StartsWith("crewlet-abandoned") && p.Recipients.Contains(owner));
        Assert.Contains(Popups, p => p.Message.StartsWith("crewlet-adopted") && p.Recipients.Contains(liked));
        // With the liked one driven off too, the next owner is the template body, a stranger with
        // no opinion; the hated player is not taken.
        var stranger = Ents.GetComponent<CrewletComponent>(crewlet).Template!.Value;
        while (Ents.GetComponent<CrewletComponent>(crewlet).CrewletOwner == liked)
            Shove(crewlet, liked);
        Assert.Equal(stranger, Ents.GetComponent<CrewletComponent>(crewlet).CrewletOwner);
        for (var i = 0; i < 5; i++)
            Shove(crewlet, stranger);
        // Five shoves by the template drop it as well, and with only the hated and the distant
        // players left, the crewlet has no owner.
        Assert.Null(Ents.GetComponent<CrewletComponent>(crewlet).CrewletOwner);
        // Befriending an ownerless crewlet makes the friend its owner, even from afar.
        Befriend(far);
        Assert.Equal(far, Ents.GetComponent<CrewletComponent>(crewlet).CrewletOwner);

        // A polymorphed owner takes the crewlet and its opinion into the new body.
        var body = Spawn("MobHuman", 50f);
        // Raising PolymorphedEvent on the old body moves ownership and its opinion of 18 to the
        // new body, and removes the old owner component.
        var polymorphed = new PolymorphedEvent(body, false) { OldEntity = far };
        Ents.EventBus.RaiseLocalEvent(far, ref polymorphed);
        Assert.Equal(body, Ents.GetComponent<CrewletComponent>(crewlet).CrewletOwner);
        Assert.Equal(18f, Opinion(crewlet, body));
        Assert.False(Ents.HasComponent<CrewletOwnerComponent>(far));
    }

    private List<EntityUid> Disguised() => Ents.GetEntities()
        .Where(e => Ents.HasComponent<CrewletDisguiseComponent>(e) && Ents.HasComponent<MobStateComponent>(e)).ToList();

    /// <summary>Merges the crewlet into a flesh anomaly in the middle of a grid.</summary>
    private EntityUid Merge(EntityUid crewlet)
    {
        // A 9 by 9 grid with the anomaly in the middle tile leaves floor around it on every side.
        var (grid, _) = Grid(9);
        var anomaly = Spawn("AnomalyFlesh");
        Place(anomaly, grid, 4.5f, 4.5f);
        Assert.True(Sys<CrewletMergeSystem>().TryMerge((crewlet, Ents.GetComponent<CrewletComponent>(crewlet)), anomaly));
        return anomaly;
    }

    [Fact]
    public void AMergedCrewletDisguisesTheAnomalysMobsUntilTheLastIsGone()
    {
        var owner = Player("owner");
        var merge = Sys<CrewletMergeSystem>();
        Assert.False(merge.CanMerge(Spawn()));                             // not an anomaly
        var crewlet = Crewlet(owner);
        var anomaly = Merge(crewlet);

        // Merging cuts the owner link, removes the owner's component and moves the crewlet to a
        // paused husk map.
        Assert.Null(Ents.GetComponent<CrewletComponent>(crewlet).CrewletOwner);
        Assert.False(Ents.HasComponent<CrewletOwnerComponent>(owner));
        var huskMap = Ents.GetComponent<TransformComponent>(crewlet).MapUid!.Value;
        Assert.True(Ents.GetComponent<MapComponent>(huskMap).MapPaused);
        Assert.Equal("crewlet-husk-map-name", Name(huskMap));
        // The anomaly's light is recoloured, and a merged anomaly cannot be merged again.
        Assert.Equal(Color.FromHex("#ff1a1a"), Ents.GetComponent<PointLightComponent>(anomaly).Color);
        Assert.False(merge.CanMerge(anomaly));                             // merged already
        var mobs = Disguised();
        Assert.Equal(6, mobs.Count);                                       // the pulse's and the cap's
        // Every mob carries a crewlet disguise name and chatter, and its accent uses the name
        // human.
        Assert.All(mobs, m => Assert.StartsWith("crewlet-disguise-name", Name(m)));
        Assert.All(mobs, m => Assert.True(Ents.HasComponent<CrewletChatterComponent>(m)));
        Assert.Equal("human", Ents.GetComponent<CrewletAccentComponent>(mobs[0]).Name);

        // Examining the anomaly adds a merged line to the markup.
        var examined = new ExaminedEvent(anomaly, owner, true);
        Ents.EventBus.RaiseLocalEvent(anomaly, examined);
        Assert.Contains(examined.Markup, m => m.StartsWith("crewlet-merged-anomaly-examine"));
        // A powered vessel bound to the merged anomaly earns 100 points a second through the
        // research points event.
        var vessel = Spawn();
        Ents.AddComponent<ResearchClientComponent>(vessel);
        Ents.AddComponent<AnomalyVesselComponent>(vessel).Anomaly = anomaly;
        Ents.AddComponent<ApcPowerReceiverComponent>(vessel).Powered = true;
        var points = new ResearchServerGetPointsPerSecondEvent(vessel, 0);
        Ents.EventBus.RaiseLocalEvent(vessel, ref points);
        Assert.Equal(100, points.Points);

        // A dead mob loses its disguise and its place; the timer fills it, and a pulse's mobs are stamped.
        var states = Sys<MobStateSystem>();
        // A dead mob loses its disguise at once. About 31 seconds later the count is back to six,
        // and a pulse adds a seventh.
        states.ChangeMobState(mobs[0], MobState.Dead);
        Assert.False(Ents.HasComponent<CrewletDisguiseComponent>(mobs[0]));
        Ticks(30 * 31);
        Assert.Equal(6, Disguised().Count);
        Sys<AnomalySystem>().DoAnomalyPulse(anomaly);
        Assert.Equal(7, Disguised().Count);

        // With every mob dead and the anomaly gone, the husk drops where it stood and melts away.
        foreach (var mob in Disguised())
            states.ChangeMobState(mob, MobState.Dead);
        // With every mob dead and the anomaly deleted, two ticks are enough for the husk to go,
        // and a round restart cleanup then deletes the husk map.
        Ents.DeleteEntity(anomaly);
        Ticks(2);
        Assert.False(Alive(crewlet));
        Ents.RaiseLocalEvent(new RoundRestartCleanupEvent());
        Assert.False(Ents.EntityExists(huskMap));
    }

    [Fact]
    public void CrewletsLearnTheirOwnersLinesSpeakOfThemselvesByNameAndTheirMobsChatter()
    {
        var owner = Player("owner");
        var stranger = Player("stranger", 1f);
        var crewlet = Crewlet(owner);
        var memory = Ents.GetComponent<ParrotMemoryComponent>(crewlet);
        // A learn chance of 1 removes chance, leaving only who spoke, length and spacing to decide
        // what is learned.
        memory.LearnChance = 1f;
        var chat = Sys<ChatSystem>();
        // Only the owner's lines are learned: the stranger's line, a line too short and one too
        // soon after the last are all dropped.
        chat.TrySendInGameICMessage(stranger, "hello there little one", InGameICChatType.Speak, false);
        chat.TrySendInGameICMessage(owner, "hi", InGameICChatType.Speak, false);                  // too short
        chat.TrySendInGameICMessage(owner, "fetch the wrench", InGameICChatType.Speak, false);
        chat.TrySendInGameICMessage(owner, "sit down now", InGameICChatType.Speak, false);        // too soon after
        Assert.Equal(["fetch the wrench"], memory.SpeechMemories.Select(m => m.Message));
        Assert.Contains(Logs.Entries, e => e.Message.Contains("learned \"fetch the wrench\""));

        Ents.GetComponent<CrewletAccentComponent>(crewlet).Name = "Bob";
        chat.TrySendInGameICMessage(crewlet, "I'm sure my hat is MINE, I'd say I've got it myself", InGameICChatType.Speak, false);
        Assert.Equal("Bob is sure Bob's hat is BOB'S, Bob would say Bob has got it Bob", chat.Said[^1].Message);

        // The disguised mobs use this brain emote and the learned line once merged; 65 seconds of
        // ticks give them time to speak.
        Ents.GetComponent<CrewletBrainComponent>(crewlet).Emotes.Add("Gasp");
        Merge(crewlet);
        Ticks(30 * 65);
        Assert.Contains(chat.Said, s => s.Message == "fetch the wrench" && Ents.HasComponent<CrewletDisguiseComponent>(s.Source));
        Assert.Contains(chat.Emotes, e => e.Emote == "Gasp" && Ents.HasComponent<CrewletDisguiseComponent>(e.Source));
    }

    [Fact]
    public void TheOmenSeedsTheOneLivingNonAntagonistPlayerOfTheStation()
    {
        // The station's one grid holds three players, while a fourth spawned at 50 stays off it.
        var station = Spawn();
        var (grid, _) = Grid(5);
        Ents.AddComponent<StationDataComponent>(station).Grids.Add(grid);
        var (crew, antag, dead) = (Player("crew"), Player("antag"), Player("dead"));
        var away = Player("away", 50f);
        foreach (var (player, x) in new[] { (crew, 0.5f), (antag, 1.5f), (dead, 2.5f) })
            Place(player, grid, x, 0.5f);
        // The antagonist flag sits on a job role component on the mind entity.
        Ents.AddComponent<JobRoleComponent>(Ents.GetComponent<MindContainerComponent>(antag).Mind!.Value).Antag = true;
        Sys<MobStateSystem>().ChangeMobState(dead, MobState.Dead);

        // Starting the rule seeds only the living, non-antagonist player on the station grid,
        // credits the hatch to that player, and leaves the player off the grid untouched.
        Assert.True(Sys<GameTicker>().StartGameRule(Spawn("CrewletOmen")));

        var seeded = Ents.EntityQuery<ActiveCrewletGestationComponent>().Select(c => c.Owner).ToList();
        Assert.Equal([crew], seeded);
        Assert.Equal(crew, Assert.Single(Ents.GetComponent<CrewletGestationComponent>(crew).Hatches).Owner);
        Assert.False(Ents.HasComponent<CrewletGestationComponent>(away));
    }
}
