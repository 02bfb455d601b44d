/*
 * Tests shared gameplay systems on a booted test server: drop pods and their launcher, limb
 * gnawing on corpses, body glow under shielding clothes, YAML-defined entity conditions, the
 * carried-item search, random species changes, nullspace movement and maze generation, paint
 * canvases with their brush rasteriser and log tokens, wraith state, and the redial network
 * message. The helpers spawn bare items with one component, give mobs a head and a back slot,
 * insert into named containers, read conditions from YAML through the serialisation manager, and
 * raise verb and component-state events by hand. The state helpers let a test take one entity's
 * component state and apply it to another, as a network round trip would.
 */
using System.Numerics;
using Content.Host;
using Content.Shared.Atmos.Components;
using Content.Shared.Body.Components;
using Content.Shared.Body.Part;
using Content.Shared.Body.Systems;
using Content.Shared.Clothing.Components;
using Content.Shared.Cuffs.Components;
using Content.Shared.EntityConditions;
using Content.Shared.EntityEffects;
using Content.Shared.EntityTable.EntitySelectors;
using Content.Shared.Examine;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Humanoid;
using Content.Shared.Interaction;
using Content.Shared.Interaction.Events;
using Content.Shared.Inventory;
using Content.Shared.Mind.Components;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Components;
using Content.Shared.Movement.Components;
using Content.Shared.Movement.Events;
using Content.Shared.Movement.Pulling.Components;
using Content.Shared.Movement.Systems;
using Content.Shared.Popups;
using Content.Shared.Roles.Components;
using Content.Shared.StatusEffectNew.Components;
using Content.Shared.Tools.Components;
using Content.Shared.Verbs;
using Content.Velrivo.Server.Redial;
using Content.Velrivo.Shared.DropPod;
using Content.Velrivo.Shared.EntityConditions;
using Content.Velrivo.Shared.EntityEffects;
using Content.Velrivo.Shared.Light;
using Content.Velrivo.Shared.LimbGnawing;
using Content.Velrivo.Shared.Nullspace;
using Content.Velrivo.Server.Paint;
using Content.Velrivo.Shared.Paint;
using Content.Velrivo.Shared.Redial;
using Content.Velrivo.Shared.Wraith.Components;
using Lidgren.Network;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Maths;
using Robust.Shared.Network;
using Robust.Shared.Physics.Components;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Timing;
using YamlDotNet.RepresentationModel;

namespace Content.Tests;

/// <summary>The jobs of the Velrivo shared folder (011), run in a booted server.</summary>
public sealed class VelrivoSharedTests : ServerTest
{
    private T Comp<T>(EntityUid uid) where T : IComponent => Ents.GetComponent<T>(uid);

    private EntityUid Map => Sys<SharedMapSystem>().GetMap(Server.DefaultMap);

    private List<string> Popups => Sys<SharedPopupSystem>().Shown.Select(p => p.Message).ToList();

    /// <summary>
    /// Creates the named container on the target if needed, defaulting to "storagebase".
    /// </summary>
    private void Insert(EntityUid item, EntityUid into, string container = "storagebase")
        => Sys<SharedContainerSystem>().Insert(item, Sys<SharedContainerSystem>().EnsureContainer<Container>(into, container));

    private EntityUid WithInventory(EntityUid uid)
    {
        // Only head and back slots, the two that the clothing made by Worn can go into.
        Ents.AddComponent(uid, new InventoryComponent { Slots = [new SlotDefinition { Name = "head", SlotFlags = SlotFlags.HEAD }, new SlotDefinition { Name = "back", SlotFlags = SlotFlags.BACK }] });
        return uid;
    }

    private EntityUid Item<T>(T comp) where T : IComponent
    {
        var uid = Spawn();
        Ents.AddComponent(uid, comp);
        return uid;
    }

    /// <summary>An item with the component, worn on the head or back.</summary>
    private EntityUid Worn<T>(T comp) where T : IComponent
    {
        var uid = Item(comp);
        Ents.AddComponent(uid, new ClothingComponent { Slots = SlotFlags.HEAD | SlotFlags.BACK });
        return uid;
    }

    private IComponentState? GetState(EntityUid uid, IComponent comp, GameTick from)
    {
        // With no session and a from-tick, the handler returns the state for changes since that
        // tick; the canvas test gets a full state from the creation tick and deltas afterwards.
        var ev = new ComponentGetState(null, from);
        Ents.EventBus.RaiseComponentEvent(uid, comp, ref ev);
        return ev.State;
    }

    private void HandleState(EntityUid uid, IComponent comp, IComponentState state)
    {
        var ev = new ComponentHandleState(state, null);
        Ents.EventBus.RaiseComponentEvent(uid, comp, ref ev);
    }

    /// <summary>The mob's state changes as the base game's mob state system would change it.</summary>
    private void SetMobState(EntityUid mob, MobState state)
    {
        var comp = Comp<MobStateComponent>(mob);
        var old = comp.CurrentState;
        // The component is updated before the event is raised, so handlers that read the component
        // also see the new state.
        comp.CurrentState = state;
        Ents.RaiseLocalEvent(mob, new MobStateChangedEvent(mob, comp, old, state), true);
    }

    private AlternativeVerb? GnawVerb(EntityUid user, EntityUid target)
    {
        var ev = new GetVerbsEvent<AlternativeVerb>(user, target, null, true, true);
        Ents.RaiseLocalEvent(target, ev);
        // Returns only the gnaw verb, or null when the target offers none.
        return ev.Verbs.SingleOrDefault(v => v.Text == "limb-gnaw-verb");
    }

    private T ReadYaml<T>(string yaml)
    {
        // Only the first YAML document is read; its !type tag picks the concrete condition type.
        var stream = new YamlStream();
        stream.Load(new StringReader(yaml));
        return Server.Dependencies.Resolve<ISerializationManager>().Read<T>(stream.Documents[0].RootNode);
    }

    private bool Check(EntityUid uid, string condition)
        => Sys<SharedEntityConditionsSystem>().TryCondition(uid, ReadYaml<EntityCondition>(condition));

    [Fact]
    public void DropPodTakesItsLoadAndLandsItAfterItsDelay()
    {
        // An anchored crate, which launching must free so it can travel in the pod.
        var crate = Spawn(x: 1f);
        Comp<TransformComponent>(crate).Anchored = true;
        // This pod carries one Paintbrush prototype and the crate; the second launch carries
        // nothing.
        var pod = Sys<DropPodSystem>().Launch(new EntityCoordinates(Map, new Vector2(5f, 0f)), ["Paintbrush"], [crate])!.Value;
        var empty = Sys<DropPodSystem>().Launch(new EntityCoordinates(Map, Vector2.Zero))!.Value;

        var drop = Comp<DropPodComponent>(pod);
        Assert.Equal("DropPod", Ents.MetaQuery(pod).EntityPrototype!.ID);
        // Landing is due 9.75 s after launch. 290 ticks (about 9.67 s) leave the pod in flight,
        // and 4 more (9.8 s) land it.
        Assert.Equal(Server.Timing.CurTime + TimeSpan.FromSeconds(9.75), drop.LandTime);
        Assert.False(Comp<TransformComponent>(crate).Anchored);
        Assert.True(Sys<SharedContainerSystem>().TryGetContainer(pod, "drop_pod_contents", out var hold) && hold.Contains(crate));

        // Landing spawns from both the launch list and this table: 1 + 2 = 3 brushes, as counted
        // below.
        drop.Table = new EntSelector { Id = "Paintbrush", Amount = 2 };
        Ticks(290);
        Assert.True(Ents.EntityExists(pod));
        Ticks(4);
        // Landing deletes the pod, and the empty pod has landed and gone as well.
        Assert.False(Ents.EntityExists(pod));
        Assert.False(Ents.EntityExists(empty));
        Assert.False(Sys<SharedContainerSystem>().IsEntityInContainer(crate));
        var xform = Sys<SharedTransformSystem>();
        // The crate is released at the pod's landing point.
        Assert.Equal(new Vector2(5f, 0f), xform.GetWorldPosition(crate));
        var brushes = Ents.GetEntities().Where(e => Ents.MetaQuery(e).EntityPrototype?.ID == "Paintbrush").ToList();
        Assert.Equal(3, brushes.Count);
        Assert.All(brushes, b => Assert.Equal(new Vector2(5f, 0f), xform.GetWorldPosition(b)));
    }

    [Fact]
    public void LauncherUsedInHandLaunchesItsContainersAtTheUserAndIsDeleted()
    {
        // The user stands at x 2, where the pod must land.
        var user = Spawn("MobHuman", 2f);
        var launcher = Spawn("DropPodBeacon");
        var cargo = Spawn();
        Insert(cargo, launcher);

        var use = new UseInHandEvent(user);
        Ents.RaiseLocalEvent(launcher, use);
        Ticks(1);

        // The use is handled, and the beacon is deleted once its contents have moved into the pod.
        Assert.True(use.Handled);
        Assert.False(Ents.EntityExists(launcher));
        Assert.True(Sys<SharedContainerSystem>().TryGetContainingContainer(cargo, out var hold));
        Assert.Equal("drop_pod_contents", hold.ID);
        Assert.True(Ents.HasComponent<DropPodComponent>(hold.Owner));
        Assert.Equal(new Vector2(2f, 0f), Sys<SharedTransformSystem>().GetWorldPosition(hold.Owner));
    }

    [Fact]
    public void GnawerTakesHandsThenFeetThenArmsThenLegsOncePerGnaw()
    {
        // The handlers are subscribed by hand and by attribute; each is one subscription.
        foreach (var ev in new[] { typeof(MobStateChangedEvent), typeof(GetVerbsEvent<AlternativeVerb>), typeof(LimbGnawDoAfterEvent) })
            Assert.Equal(1, Ents.Bus.DirectedHandlers(typeof(LimbGnawingSystem), ev));

        var body = Spawn("MobHuman");
        var gnawer = Spawn("MobLimbGnawer");
        var bodies = Sys<SharedBodySystem>();
        // Death marks the body as gnawable.
        SetMobState(body, MobState.Dead);
        Assert.True(Ents.HasComponent<GnawableCorpseComponent>(body));

        var taken = new List<BodyPartType>();
        // Each pass acts the verb once; the loop ends when the body offers no more verb.
        while (GnawVerb(gnawer, body) is { } verb)
        {
            Assert.Equal(10, verb.Priority);
            var before = bodies.GetBodyChildren(body).ToList();
            verb.Act!();
            // 181 ticks, just over six seconds, let the gnaw do-after finish before the parts are
            // compared.
            Ticks(181);
            // A part whose Body was cleared has been taken, and each gnaw must take exactly one.
            var gone = before.Where(p => Comp<BodyPartComponent>(p.Id).Body == null).ToList();
            taken.Add(Assert.Single(gone).Component.PartType);
        }

        // Two of each, in the order hands, feet, arms, legs.
        Assert.Equal([BodyPartType.Hand, BodyPartType.Hand, BodyPartType.Foot, BodyPartType.Foot,
            BodyPartType.Arm, BodyPartType.Arm, BodyPartType.Leg, BodyPartType.Leg], taken);
        // With every limb gone, the gnawable marker is removed.
        Assert.False(Ents.HasComponent<GnawableCorpseComponent>(body));
        // Each of the eight gnaws shows one start popup and one finish popup.
        Assert.Equal(8, Popups.Count(p => p.StartsWith("limb-gnaw-start")));
        Assert.Equal(8, Popups.Count(p => p.StartsWith("limb-gnaw-finish")));
    }

    [Fact]
    public void GnawingNeedsADeadBodyAGnawerAndARemovableLimb()
    {
        var body = Spawn("MobHuman");
        var gnawer = Spawn("MobLimbGnawer");
        SetMobState(body, MobState.Dead);
        // An entity that is not a gnawer gets no verb.
        Assert.Null(GnawVerb(Spawn(), body));

        // Hands that can't come off give way to the feet.
        foreach (var (id, part) in Sys<SharedBodySystem>().GetBodyChildren(body).ToList())
            Comp<Content.Shared._Shitmed.Medical.Surgery.Wounds.Components.WoundableComponent>(id).CanRemove = part.PartType != BodyPartType.Hand;
        GnawVerb(gnawer, body)!.Act!();
        Ticks(181);
        // One foot has gone and the other remains.
        Assert.Single(Sys<SharedBodySystem>().GetBodyChildren(body), p => p.Component.PartType == BodyPartType.Foot);

        // Revived before the gnaw ends: the body keeps its limbs and is no longer gnawable.
        GnawVerb(gnawer, body)!.Act!();
        // Reviving the body while the do-after is still running must cancel the gnaw.
        SetMobState(body, MobState.Alive);
        Assert.False(Ents.HasComponent<GnawableCorpseComponent>(body));
        Ticks(181);
        Assert.Single(Sys<SharedBodySystem>().GetBodyChildren(body), p => p.Component.PartType == BodyPartType.Foot);
        // Alive bodies offer no gnaw verb.
        Assert.Null(GnawVerb(gnawer, body));
    }

    [Fact]
    public void BodyGlowDimsWithWornShieldingAndTakesTheSkinColour()
    {
        var mob = Spawn("MobGlowing");
        var light = Ents.GetComponent<PointLightComponent>(mob);
        Assert.Equal(Color.Red, light.Color);
        // The unshielded glow has radius 3 and energy 1.5.
        Assert.Equal((3f, 1.5f, true), (light.Radius, light.Energy, light.Enabled));

        var inventory = Sys<InventorySystem>();
        inventory.TryEquip(mob, Spawn("ClothingHeadHoodGlowShielding"), "head");
        inventory.TryEquip(mob, Worn(new GlowShieldingComponent { Reduction = 0.25f }), "back");
        // The numbers fit reductions that add up and stop at zero. The hood alone leaves 0.75
        // (radius 2.25 below), and the hood plus 0.25 leaves 0.5, so 3 becomes 1.5 and 1.5 becomes
        // 0.75.
        Assert.Equal((1.5f, 0.75f, true), (light.Radius, light.Energy, light.Enabled));

        inventory.TryUnequip(mob, "back");
        inventory.TryEquip(mob, Worn(new GlowShieldingComponent { Reduction = 0.8f }), "back");
        // The hood plus 0.8 would give −0.05, which becomes 0, so the light is switched off
        // instead of getting a zero radius.
        Assert.False(light.Enabled);
        Assert.Equal(0f, Comp<BodyGlowComponent>(mob).Factor);

        inventory.TryUnequip(mob, "back");
        // With only the hood worn: 3 × 0.75 = 2.25.
        Assert.Equal((2.25f, true), (light.Radius, light.Enabled));
    }

    [Fact]
    public void BodyConditionsAnswerFromYaml()
    {
        var mob = Spawn("MobHuman");
        // A human has exactly two hands, so a range of 2..2 passes, while a minimum of 3 or a
        // maximum of 1 fails.
        Assert.True(Check(mob, "!type:HandCountCondition {min: 2, max: 2}"));
        Assert.False(Check(mob, "!type:HandCountCondition {min: 3}"));
        Assert.False(Check(mob, "!type:HandCountCondition {max: 1}"));

        Assert.True(Check(mob, "!type:SpeciesCondition {species: [Plasmaman, Human]}"));
        Assert.False(Check(mob, "!type:SpeciesCondition {species: [Plasmaman]}"));

        const string foreign = "!type:ForeignBodyPartCondition {}";
        var arm = Sys<SharedBodySystem>().GetBodyChildren(mob).First(p => p.Component.PartType == BodyPartType.Arm).Component;
        // An arm with no species set is not foreign, nor is one that matches the body; only a
        // different species counts.
        Assert.False(Check(mob, foreign));
        arm.Species = "Human";
        Assert.False(Check(mob, foreign));
        arm.Species = "Plasmaman";
        Assert.True(Check(mob, foreign));

        var cuffs = Ents.AddComponent<CuffableComponent>(mob);
        Assert.False(Check(mob, "!type:CuffedCondition {}"));
        // One cuffed hand is enough.
        cuffs.CuffedHandCount = 1;
        Assert.True(Check(mob, "!type:CuffedCondition {}"));

        const string any = "!type:AnyCondition {conditions: [!type:OnFireCondition {}, !type:SpeciesCondition {species: [Plasmaman]}]}";
        const string onFire = "!type:OnFireCondition {}";
        var fire = Ents.AddComponent<FlammableComponent>(mob);
        Assert.False(Check(mob, onFire));
        // AnyCondition passes when any child passes; neither child passes until the mob catches
        // fire.
        Assert.False(Check(mob, any));

        var puller = Item(new PullerComponent());
        const string pulling = "!type:PullingCondition {conditions: [!type:OnFireCondition {}]}";
        // PullingCondition applies its inner conditions to the pulled entity and fails when
        // nothing is pulled.
        Assert.False(Check(puller, pulling));
        Comp<PullerComponent>(puller).Pulling = mob;
        Assert.False(Check(puller, pulling));

        fire.OnFire = true;
        Assert.True(Check(mob, onFire));
        Assert.True(Check(mob, any));
        // The puller itself is not burning; the pulled mob is what passes.
        Assert.True(Check(puller, pulling));

        const string sparks = "!type:StatusEffectCondition {effect: EffectWeldSparks}";
        var effects = Ents.AddComponent<StatusEffectContainerComponent>(mob);
        effects.ActiveStatusEffects.Add(Spawn("Paintbrush"));
        // Effects are matched by the prototype of the effect entity, so an unrelated active effect
        // does not count.
        Assert.False(Check(mob, sparks));
        effects.ActiveStatusEffects.Add(Spawn("EffectWeldSparks"));
        Assert.True(Check(mob, sparks));
    }

    [Fact]
    public void WornCarriedAndJobConditionsAnswerFromYaml()
    {
        var mob = WithInventory(Spawn("MobHuman"));
        // The whitelist is checked against the item in that slot, so a head item without
        // GlowShielding fails.
        const string wearing = "!type:WearingCondition {slot: head, whitelist: {components: [GlowShielding]}}";
        Assert.False(Check(mob, wearing));
        Sys<InventorySystem>().TryEquip(mob, Worn(new CuffableComponent()), "head");
        Assert.False(Check(mob, wearing));
        Sys<InventorySystem>().TryUnequip(mob, "head");
        Sys<InventorySystem>().TryEquip(mob, Spawn("ClothingHeadHoodGlowShielding"), "head");
        Assert.True(Check(mob, wearing));

        var toolbox = Spawn();
        // The tool sits inside a box held in a hand, one container down, and is still found.
        Sys<SharedHandsSystem>().TryPickupAnyHand(mob, toolbox);
        Insert(Item(new ToolComponent { Qualities = ["Screwing"] }), toolbox);
        // An empty list of qualities passes, but every listed quality must be present.
        Assert.True(Check(mob, "!type:CarryingToolsCondition {qualities: []}"));
        Assert.True(Check(mob, "!type:CarryingToolsCondition {qualities: [Screwing]}"));
        Assert.False(Check(mob, "!type:CarryingToolsCondition {qualities: [Screwing, Prying]}"));

        const string security = "!type:DepartmentCondition {departments: [Security]}";
        var mind = Spawn();
        // The mind is linked by the body's container, and the job is read from a role on the mind.
        Ents.AddComponent(mob, new MindContainerComponent { Mind = mind });
        Assert.False(Check(mob, security));
        Ents.AddComponent(mind, new JobRoleComponent { JobPrototype = "SecurityOfficer" });
        Assert.True(Check(mob, security));
        Assert.False(Check(mob, "!type:DepartmentCondition {departments: [Medical]}"));
    }

    [Fact]
    public void CarriedItemsReachThreeContainersDownFromHandsAndSlots()
    {
        var mob = WithInventory(Spawn("MobHuman"));
        // A chain of five boxes: box 0 is in a hand and each later box sits inside the one before
        // it.
        var boxes = Enumerable.Range(0, 5).Select(_ => Spawn()).ToList();
        Sys<SharedHandsSystem>().TryPickupAnyHand(mob, boxes[0]);
        for (var i = 1; i < boxes.Count; i++)
            Insert(boxes[i], boxes[i - 1]);
        var bag = Item(new ClothingComponent { Slots = SlotFlags.BACK });
        Sys<InventorySystem>().TryEquip(mob, bag, "back");

        // Box 4 is four containers below the hand, so the result stops at boxes 0 to 3. The
        // backpack is added after them, in this order.
        Assert.Equal([..boxes.Take(4), bag], Sys<CarriedItemsSystem>().GetCarriedItems(mob));
    }

    [Fact]
    public void RandomSpeciesChangePicksFromWhatTheListsLeave()
    {
        var mob = Spawn("MobHuman");
        var effects = Sys<SharedEntityEffectsSystem>();
        var humanoid = Comp<HumanoidAppearanceComponent>(mob);

        // Blacklisting Human leaves Plasmaman as the pick.
        effects.TryApplyEffect(mob, new RandomSpeciesChange { SpeciesBlacklist = ["Human"] });
        Assert.Equal("Plasmaman", humanoid.Species.Id);

        // The blacklist overrides the whitelist; with nothing left to pick, the species stays as
        // it was.
        effects.TryApplyEffect(mob, new RandomSpeciesChange { SpeciesWhitelist = ["Human"], SpeciesBlacklist = ["Human", "Plasmaman"] });
        Assert.Equal("Plasmaman", humanoid.Species.Id);

        effects.TryApplyEffect(mob, new RandomSpeciesChange { SpeciesWhitelist = ["Human"] });
        Assert.Equal("Human", humanoid.Species.Id);
    }

    [Fact]
    public void NullspacePlayerMovesOnlyByItsOwnControllerRelativeToItsYaw()
    {
        var map = Ents.AddComponent<NullspaceMapComponent>(Map);
        var player = Spawn();
        var mover = Ents.AddComponent<InputMoverComponent>(player);
        var body = Ents.AddComponent<PhysicsComponent>(player);
        var nullspace = Ents.AddComponent<NullspacePlayerComponent>(player);
        // The base mover cannot move the player and tile friction is zeroed, so only the nullspace
        // controller sets its velocity.
        Assert.False(mover.CanMove);
        var friction = new TileFrictionEvent(1f);
        Ents.RaiseLocalEvent(player, ref friction);
        Assert.Equal(0f, friction.Modifier);

        // Before the round starts, input is ignored.
        mover.HeldMoveButtons = MoveButtons.Up;
        // Without a map StartTime, held input gives no velocity.
        Ticks(30);
        Assert.Equal(Vector2.Zero, body.LinearVelocity);

        map.StartTime = Server.Timing.CurTime;
        // Equal current and previous yaw mean the player does not turn during the ticks.
        nullspace.Yaw = nullspace.PrevYaw = Angle.FromDegrees(90);
        Ticks(30);
        // Up is +Y rotated by the yaw. The walking speed along it is 0.8, with nothing sideways,
        // and after one second the player has moved more than half a unit forward.
        var facing = Angle.FromDegrees(90).RotateVec(Vector2.UnitY);
        Assert.Equal(0.8f, Vector2.Dot(body.LinearVelocity, facing), 0.01f);
        Assert.Equal(0f, Vector2.Dot(body.LinearVelocity, new Vector2(facing.Y, -facing.X)), 0.001f);
        Assert.True(Vector2.Dot(Sys<SharedTransformSystem>().GetWorldPosition(player), facing) > 0.5f);
        mover.HeldMoveButtons = MoveButtons.Right;
        Ticks(30);
        // Right is the facing rotated a quarter turn clockwise, (y, −x), at the same walking
        // speed.
        Assert.Equal(0.8f, Vector2.Dot(body.LinearVelocity, new Vector2(facing.Y, -facing.X)), 0.01f);

        // Sprinting drains stamina for five seconds, then the player walks exhausted until it is back to 0.3.
        mover.HeldMoveButtons = MoveButtons.Up | MoveButtons.Walk;
        Ticks(30);
        Assert.True(nullspace.Sprinting);
        // Here, holding Walk together with Up sprints, at 1.68.
        Assert.Equal(1.68f, body.LinearVelocity.Length(), 0.01f);
        // 30 + 123 = 153 ticks is just past five seconds of sprinting, which drains stamina.
        Ticks(123);
        Assert.True(nullspace.Exhausted);
        Assert.False(nullspace.Sprinting);
        Ticks(30);
        // While exhausted, the player moves at 0.68 even with sprint held.
        Assert.Equal(0.68f, body.LinearVelocity.Length(), 0.01f);
        Ticks(35);
        Assert.False(nullspace.Exhausted);
        // Within 65 more ticks exhaustion ends, and sprint resumes because Walk is still held.
        Assert.True(nullspace.Sprinting);

        // Backwards is never a sprint, and a frozen player comes to a stop.
        mover.HeldMoveButtons = MoveButtons.Down | MoveButtons.Walk;
        Ticks(2);
        Assert.False(nullspace.Sprinting);
        nullspace.Frozen = true;
        var stamina = nullspace.Stamina;
        Ticks(60);
        Assert.Equal(Vector2.Zero, body.LinearVelocity);
        // Frozen for 60 ticks (two seconds), stamina regains 0.5, which is 0.25 a second, up to 1.
        Assert.Equal(Math.Min(1f, stamina + 0.5f), nullspace.Stamina, 0.01f);
    }

    [Fact]
    public void MazeIsTheSameForTheSameSeed()
    {
        static List<bool> Walls(NullspaceMaze maze)
            => Enumerable.Range(-40, 80).SelectMany(x => Enumerable.Range(-40, 80).Select(y => maze.IsWall(x, y))).ToList();

        Assert.Equal(Walls(new NullspaceMaze(7)), Walls(new NullspaceMaze(7)));
        Assert.NotEqual(Walls(new NullspaceMaze(7)), Walls(new NullspaceMaze(8)));
        Assert.Contains(true, Walls(new NullspaceMaze(7)));
        Assert.Contains(false, Walls(new NullspaceMaze(7)));

        var map = new NullspaceMapComponent { Seed = 7 };
        var system = Sys<SharedNullspaceSystem>();
        var maze = system.GetMaze(map);
        // GetMaze keeps the maze per component and returns the same object until the seed changes.
        Assert.Same(maze, system.GetMaze(map));
        map.Seed = 8;
        Assert.Equal(8u, system.GetMaze(map).Seed);
    }

    [Fact]
    public void CanvasMakesItsImageAndSendsFullThenDeltaStates()
    {
        var canvas = Spawn("PaintCanvas");
        var surface = Comp<PaintSurfaceComponent>(canvas);
        Assert.Equal(new Vector2i(64, 64), surface.Image.Size);
        Assert.Equal([Color.White], surface.Image.Palette);
        // Sixteen flags for a 64 by 64 image fit chunks of 16 by 16 pixels, four by four.
        Assert.Equal(16, surface.ChunkModified.Length);
        // A state taken from the creation tick is a full state, and every pixel is palette index
        // 0.
        var full = Assert.IsType<PaintSurfaceComponentState>(GetState(canvas, surface, surface.CreationTick));

        Ticks(2);
        var from = Server.Timing.CurTick;
        var changes = new Dictionary<int, (byte, byte)>();
        var paint = Sys<PaintSurfaceSystem>();
        // A size-1 line from x 14 to x 16 on row 0 paints 3 pixels: x 14 and 15 fall in chunk 0
        // and x 16 in chunk 1. The old values go into changes for the restore below.
        Assert.Equal(3, paint.ApplyStroke((canvas, surface), [new Vector2i(14, 0), new Vector2i(16, 0)], PaintShape.Line, 1,
            PaintBrushStyle.Round, 0, Color.Red, false, changes));
        var delta = Assert.IsType<PaintSurfaceComponentDeltaState>(GetState(canvas, surface, from));
        // Red was added to the palette, so the delta carries the palette along with both touched
        // chunks.
        Assert.Equal([Color.White, Color.Red], delta.Palette);
        Assert.Equal([0, 1], delta.Chunks.Keys.Order());
        Ticks(1);
        // A state from the current tick sees no change: no palette and no chunks.
        var later = Assert.IsType<PaintSurfaceComponentDeltaState>(GetState(canvas, surface, Server.Timing.CurTick));
        Assert.Null(later.Palette);
        Assert.Empty(later.Chunks);

        // Merging the delta onto the full state gives the live image, and the full state itself
        // stays unpainted.
        var merged = delta.CreateNewFullState(full);
        Assert.Equal(surface.Image.Pixels, merged.Pixels);
        Assert.All(full.Pixels, p => Assert.Equal(0, p));

        var copy = Spawn("PaintCanvas");
        var copySurface = Comp<PaintSurfaceComponent>(copy);
        // Applying the full state and then the delta to a second canvas rebuilds the same pixels
        // and palette, as a client would.
        HandleState(copy, copySurface, full);
        HandleState(copy, copySurface, delta);
        Assert.Equal(surface.Image.Pixels, copySurface.Image.Pixels);
        Assert.Equal(surface.Image.Palette, copySurface.Image.Palette);

        // Writes back the three recorded old values, returns their count, and leaves the canvas
        // white again.
        Assert.Equal(3, paint.RestorePixels((canvas, surface), changes));
        Assert.All(surface.Image.Pixels, p => Assert.Equal(0, p));
    }

    [Fact]
    public void PaintToolOpensTheCanvasWindowAndFinishedPaintingsAreExamined()
    {
        var canvas = Spawn("PaintCanvas");
        var user = Spawn("MobHuman");
        var ui = Sys<SharedUserInterfaceSystem>();

        var other = new InteractUsingEvent(user, Spawn(), canvas);
        Ents.RaiseLocalEvent(canvas, other);
        // Only a paint tool is handled; another item leaves the event for other handlers.
        Assert.False(other.Handled);
        var use = new InteractUsingEvent(user, Spawn("Paintbrush"), canvas);
        Ents.RaiseLocalEvent(canvas, use);
        Assert.True(use.Handled);
        Assert.True(ui.IsUiOpen(canvas, PaintUiKey.Key, user));

        var surface = Comp<PaintSurfaceComponent>(canvas);
        var examine = new ExaminedEvent(canvas, user, true);
        Ents.RaiseLocalEvent(canvas, examine);
        // A painting that is not finished adds no examine text.
        Assert.Empty(examine.Markup);
        surface.Finished = true;
        surface.Title = "[b]Sun";
        examine = new ExaminedEvent(canvas, user, true);
        Ents.RaiseLocalEvent(canvas, examine);
        // The bracket in the title is escaped so that it shows as text instead of markup, and a
        // missing artist falls back to the unknown-artist key.
        Assert.Equal(@"paint-examine-finished (title: \[b]Sun, artist: paint-unknown-artist)", Assert.Single(examine.Markup));
    }

    [Fact]
    public void BrushRasterisesEachShapeAndStyle()
    {
        static HashSet<int> Paint(PaintShape shape, int size, PaintBrushStyle style, int seed, params Vector2i[] points)
        {
            var output = new HashSet<int>();
            // The bounds are 10 by 10, and the output holds pixel indices y × 10 + x, as At builds
            // them.
            PaintBrush.Rasterize(points, shape, size, style, seed, new Vector2i(10, 10), output);
            return output;
        }

        static int At(int x, int y) => y * 10 + x;

        var centre = new Vector2i(5, 5);
        // A round brush of size 3 is a plus shape: the centre and its four neighbours.
        Assert.Equal([At(5, 4), At(4, 5), At(5, 5), At(6, 5), At(5, 6)], Paint(PaintShape.Freehand, 3, PaintBrushStyle.Round, 0, centre).Order());
        // A square brush of size 3 fills 3 × 3 = 9 pixels.
        Assert.Equal(9, Paint(PaintShape.Freehand, 3, PaintBrushStyle.Square, 0, centre).Count);
        Assert.Equal([At(6, 4), At(7, 4), At(5, 5), At(6, 5), At(4, 6), At(5, 6)], Paint(PaintShape.Freehand, 3, PaintBrushStyle.Calligraphy, 0, centre).Order());
        // At the corner only the 2 × 2 part of the square inside the bounds is kept.
        Assert.Equal(4, Paint(PaintShape.Freehand, 3, PaintBrushStyle.Square, 0, new Vector2i(0, 0)).Count);

        var spray = Paint(PaintShape.Freehand, 7, PaintBrushStyle.Spray, 1, centre);
        // With a seed, spray is a subset of the round brush of the same size, holds 1 to 30
        // pixels, and repeats exactly for the same seed.
        Assert.Subset(Paint(PaintShape.Freehand, 7, PaintBrushStyle.Round, 0, centre), spray);
        Assert.InRange(spray.Count, 1, 30);
        Assert.Equal(spray, Paint(PaintShape.Freehand, 7, PaintBrushStyle.Spray, 1, centre));
        Assert.Equal(4, Paint(PaintShape.Freehand, 2, PaintBrushStyle.Spray, 1, centre).Count);

        Assert.Equal([At(1, 1), At(2, 2), At(3, 3), At(4, 4)], Paint(PaintShape.Line, 1, PaintBrushStyle.Round, 0, new(1, 1), new(4, 4)).Order());
        // The outline from 1,1 to 4,3 spans 4 columns and 3 rows: 12 cells minus the 2 inner ones
        // leaves 10.
        Assert.Equal(10, Paint(PaintShape.Rectangle, 1, PaintBrushStyle.Round, 0, new(1, 1), new(4, 3)).Count);
        // A rectangle needs two corners, so a single point paints nothing.
        Assert.Empty(Paint(PaintShape.Rectangle, 1, PaintBrushStyle.Round, 0, new Vector2i(1, 1)));
        var ellipse = Paint(PaintShape.Ellipse, 1, PaintBrushStyle.Round, 0, new(1, 1), new(7, 7));
        Assert.Superset(new HashSet<int> { At(1, 4), At(7, 4), At(4, 1), At(4, 7) }, ellipse);
        // The ellipse passes through the middle of each side of its box and leaves its centre
        // empty.
        Assert.DoesNotContain(At(4, 4), ellipse);

        var bounds = new Vector2i(10, 10);
        Assert.True(PaintBrush.IsValidStroke([new(0, 0), new(9, 9)], PaintShape.Line, bounds));
        // A line must have exactly two points.
        Assert.False(PaintBrush.IsValidStroke([new(0, 0), new(1, 1), new(2, 2)], PaintShape.Line, bounds));
        // An end point at x 26 is refused for a line in 10-wide bounds.
        Assert.False(PaintBrush.IsValidStroke([new(0, 0), new(26, 0)], PaintShape.Line, bounds));
        Assert.False(PaintBrush.IsValidStroke(Enumerable.Repeat(new Vector2i(0, 0), 65).ToArray(), PaintShape.Freehand, bounds));
        var zigzag = Enumerable.Range(0, 60).Select(i => new Vector2i(i % 2 == 0 ? -10 : 19, 0)).ToArray();
        // Sixty zigzag points, each step 29 pixels long, are refused, while the first 17 points
        // (16 steps, 464 pixels) pass; the total length of the stroke is limited, not only the
        // number of points.
        Assert.False(PaintBrush.IsValidStroke(zigzag, PaintShape.Freehand, bounds));
        Assert.True(PaintBrush.IsValidStroke(zigzag[..17], PaintShape.Freehand, bounds));
    }

    [Fact]
    public void PaintLogTokenIsMadeAndFoundInAMessage()
    {
        var token = PaintLogToken.New();
        // The token is "pnt" followed by exactly twelve lower-case hex digits.
        Assert.Matches("^pnt[0-9a-f]{12}$", token);
        Assert.True(PaintLogToken.IsValid(token));
        // TryFind skips a bare "pnt" and "pntxyz", and takes the twelve digits even when more hex
        // letters follow them.
        Assert.True(PaintLogToken.TryFind($"pnt a pntxyz then {token}abc", out var found));
        Assert.Equal(token, found);
        // Too few digits or upper-case hex do not match, and found is then an empty string.
        Assert.False(PaintLogToken.TryFind("pnt12345 and pntABCDEF12345", out found));
        Assert.Equal("", found);
        // IsValid refuses a thirteenth digit, unlike TryFind.
        Assert.False(PaintLogToken.IsValid(token + "0"));
    }

    [Fact]
    public void WraithAbsorbedFlagTravelsInItsState()
    {
        var source = Spawn();
        var absorbable = Ents.AddComponent<WraithAbsorbableComponent>(source);
        absorbable.Absorbed = true;
        // A state taken from tick zero carries the flag.
        var state = GetState(source, absorbable, GameTick.Zero)!;

        var target = Spawn();
        var copy = Ents.AddComponent<WraithAbsorbableComponent>(target);
        HandleState(target, copy, state);
        Assert.True(copy.Absorbed);
    }

    [Fact]
    public void RedialMessageIsRegisteredAndCarriesItsAddress()
    {
        Assert.IsType<RedialManager>(Server.Dependencies.Resolve<RedialManager>());
        // The message is created through the net manager, which only works if MsgRedial is
        // registered.
        var message = Server.Dependencies.Resolve<INetManager>().CreateNetMessage<MsgRedial>();
        message.Address = "127.0.0.1:1212";
        var buffer = new NetOutgoingMessage();
        message.WriteToBuffer(buffer, null!);

        var received = new MsgRedial();
        // The address is read back from the same bytes that were written, so the round trip must
        // keep it unchanged.
        received.ReadFromBuffer(new NetIncomingMessage(buffer.Data), null!);
        Assert.Equal("127.0.0.1:1212", received.Address);
    }
}
