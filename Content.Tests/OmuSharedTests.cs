/*
 * Checks shared Omu features on a booted server through the ServerTest base, which supplies Spawn,
 * Ents, Sys, Ticks and Server. Each test builds entities, raises the event or performs the action
 * a feature listens for, and then asserts on components, popups, audio or damage, sometimes after
 * a set number of ticks. Covered are the Polybius blur, the wear and wield radius buffs, the
 * devil's signature, predicted randomness, the steel chair summon, the slaughter demon's devour,
 * the weldbot and a guidebook line. Popups are compared as raw localisation keys, so their order
 * and the last entry matter.
 */
using System.Numerics;
using Content.Host;
using Content.Omu.Common.Paper;
using Content.Omu.Common.Prediction;
using Content.Omu.Shared.Arcade;
using Content.Omu.Shared.EntityEffects.Effects;
using Content.Omu.Shared.MartialArts;
using Content.Omu.Shared.Prediction;
using Content.Omu.Shared.RadiusBuff.Components;
using Content.Shared._EinsteinEngines.Silicon.Components;
using Content.Shared._Shitmed.Body.Organ;
using Content.Shared.Actions;
using Content.Shared.Body.Part;
using Content.Shared.Damage;
using Content.Shared.Emag.Components;
using Content.Shared.Eye.Blinding.Components;
using Content.Shared.Foldable;
using Content.Shared.Hands.Components;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Interaction;
using Content.Shared.Inventory;
using Content.Shared.Popups;
using Content.Shared.Repairable;
using Content.Shared.Wieldable;
using Content.Shared.Wieldable.Components;
using Content.Velrivo.Maths.FixedPoint;
using Content.Velrivo.Shared.Devil;
using Content.Velrivo.Shared.MartialArts.Events;
using Content.Velrivo.Shared.SlaughterDemon;
using Content.Velrivo.Shared.Tools;
using Robust.Shared.Audio.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;

namespace Content.Tests;

/// <summary>The jobs of the Omu shared folder (008), run in a booted server.</summary>
public sealed class OmuSharedTests : ServerTest
{
    /// <summary>
    /// Every popup message shown so far, in order of display. Last() is the latest refusal or
    /// result.
    /// </summary>
    private List<string> Popups => Sys<SharedPopupSystem>().Shown.Select(p => p.Message).ToList();

    [Fact]
    public void PolybiusBlurIsAddedOnMapInitAndDroppedOnShutdown()
    {
        var uid = Spawn();
        Ents.AddComponent<PolybiusBlurComponent>(uid);
        // Adding the blur adds blurry vision with magnitude 4, and removing the blur takes that
        // vision away.
        Assert.Equal(4f, Ents.GetComponent<BlurryVisionComponent>(uid).Magnitude);

        Ents.RemoveComponent<PolybiusBlurComponent>(uid);
        Assert.False(Ents.HasComponent<BlurryVisionComponent>(uid));

        Ents.AddComponent<PolybiusBlurComponent>(uid);
        // Deleting an entity that still holds the blur must run through shutdown without throwing.
        Ents.DeleteEntity(uid);
        Assert.False(Ents.EntityExists(uid));
    }

    [Fact]
    public void RadiusBuffFollowsWearAndWieldAndIsDirtied()
    {
        Ticks(2);
        var (user, other) = (Spawn("MobHumanDressed"), Spawn("MobHumanDressed"));
        var worn = Spawn("ClothingNeckCloakRallying");
        var buff = Ents.GetComponent<RadiusBuffComponent>(worn);
        var inverted = Spawn("ClothingNeckCloakRallying");
        var invertedBuff = Ents.GetComponent<RadiusBuffComponent>(inverted);
        // Invert flips the rule, so this cloak's buff stays off while it is worn.
        Ents.GetComponent<ActivateBuffOnWearComponent>(inverted).Invert = true;

        var inventory = Sys<InventorySystem>();
        Assert.True(inventory.TryEquip(user, worn, "neck"));
        Assert.True(inventory.TryEquip(other, inverted, "neck"));
        Assert.True(buff.Active);
        Assert.False(invertedBuff.Active);
        // Switching the buff on dirties the component at the current tick, which LastModifiedTick
        // records.
        Assert.Equal(Server.Timing.CurTick.Value, buff.LastModifiedTick);
        Assert.True(inventory.TryUnequip(user, "neck"));
        Assert.False(buff.Active);

        var wielded = Spawn("RallyingBanner");
        var wieldBuff = Ents.GetComponent<RadiusBuffComponent>(wielded);
        var wieldable = Ents.GetComponent<WieldableComponent>(wielded);
        // The event alone changes nothing while Wielded is false, so the buff reads the
        // component's flag and not just the event.
        Ents.RaiseLocalEvent(wielded, new ItemWieldedEvent());
        Assert.False(wieldBuff.Active);
        wieldable.Wielded = true;
        Ents.RaiseLocalEvent(wielded, new ItemWieldedEvent());
        Assert.True(wieldBuff.Active);
        Assert.Equal(Server.Timing.CurTick.Value, wieldBuff.LastModifiedTick);
        wieldable.Wielded = false;
        // Unwielding follows the same pattern: the flag is cleared first, then the event turns the
        // buff off.
        Ents.RaiseLocalEvent(wielded, new ItemUnwieldedEvent());
        Assert.False(wieldBuff.Active);
    }

    [Fact]
    public void DevilSignsWithItsTrueNameUnlessBlank()
    {
        var devil = Spawn("MobDevil");
        // The event starts with the signer's usual name, and the devil's handler replaces it with
        // the TrueName.
        var ev = new SignatureNameEvent("Jane Doe");
        Ents.RaiseLocalEvent(devil, ref ev);
        Assert.Equal("Belial", ev.Name);

        // A whitespace-only TrueName counts as blank, so the usual name is kept.
        Ents.GetComponent<DevilComponent>(devil).TrueName = " ";
        ev = new SignatureNameEvent("Jane Doe");
        Ents.RaiseLocalEvent(devil, ref ev);
        Assert.Equal("Jane Doe", ev.Name);
    }

    [Fact]
    public void PredictedRandomRepeatsForTheSameRollAndCountsRolls()
    {
        Ticks(1);
        var random = Sys<CommonPredictedRandomSystem>();
        // The common system resolves to the shared PredictedRandomSystem.
        Assert.IsType<PredictedRandomSystem>(random);
        var uid = Spawn();

        // Two calls with key 7 raise Rolls to 2 and give different values, so the roll count feeds
        // into the result.
        var first = random.GetRandom(uid, 7).Next();
        var second = random.GetRandom(uid, 7).Next();
        var comp = Ents.GetComponent<PredictedRandomComponent>(uid);
        Assert.Equal(2, comp.Rolls);
        Assert.Equal(Server.Timing.CurTick.Value, comp.LastModifiedTick);
        Assert.NotEqual(first, second);

        comp.Rolls = 0;
        // Resetting Rolls to 0 reproduces the first value for key 7, while key 8 at the same count
        // differs. The value therefore depends on entity, key and count.
        Assert.Equal(first, random.GetRandom(uid, 7).Next());
        comp.Rolls = 0;
        Assert.NotEqual(first, random.GetRandom(uid, 8).Next());
    }

    /// <summary>A wrestler wearing the summoner, with the action it was granted.</summary>
    private (EntityUid Wrestler, EntityUid Item, EntityUid Action) Wrestler()
    {
        var wrestler = Spawn("MobHumanDressed");
        var item = Spawn("ClothingBeltWrestling");
        Assert.True(Sys<InventorySystem>().TryEquip(wrestler, item, "belt"));
        // Wearing the belt grants the summon action, and the test expects ActionEntity to be set
        // once the belt is equipped.
        var action = Ents.GetComponent<SteelChairSummonComponent>(item).ActionEntity!.Value;
        return (wrestler, item, action);
    }

    private void Summon(EntityUid wrestler, EntityUid action)
        => Sys<SharedActionsSystem>().PerformAction(wrestler, (action, Ents.GetComponent<ActionComponent>(action)));

    [Fact]
    public void SteelChairIsSummonedFoldedIntoAHandWithACatchphrase()
    {
        var (wrestler, item, action) = Wrestler();
        Assert.Contains(action, Ents.GetComponent<ActionsComponent>(wrestler).Actions);
        // Asking for the item's actions while it is held in hands returns none, so the action
        // comes only from wearing it.
        var inHands = new GetItemActionsEvent(Sys<SharedActionsSystem>(), item, wrestler, true);
        Ents.RaiseLocalEvent(item, inHands);
        Assert.Empty(inHands.Actions);
        var shouts = new List<string>();
        // Records every catchphrase event raised on any entity with metadata, which is all of
        // them, so shouts holds each summon's message.
        Ents.Bus.SubscribeDirected(typeof(OmuSharedTests), typeof(MetaDataComponent),
            (EntityUid _, IComponent? _, ref WrestlingCatchphraseEvent ev) => shouts.Add(ev.Message), null, null);

        Summon(wrestler, action);

        // The summon records the chair on the summoner, spawns it folded from the steel
        // folding-chair prototype and puts it into a hand.
        var chair = Ents.GetComponent<SteelChairSummonComponent>(item).Chair!.Value;
        Assert.Equal("ChairFoldingSteel", Ents.GetComponent<MetaDataComponent>(chair).EntityPrototype!.ID);
        Assert.True(Ents.GetComponent<FoldableComponent>(chair).IsFolded);
        Assert.Contains(chair, Ents.GetComponent<HandsComponent>(wrestler).Hands.Values);
        Assert.Equal(["steel-chair-summon-shout"], shouts);

        // In hand: refused; dropped far away: recalled, without a new shout.
        Summon(wrestler, action);
        Assert.Equal("steel-chair-already-holding", Popups.Last());
        // Emptying the hand slot directly frees the chair. It is then moved 50 units away on the
        // map itself.
        Ents.GetComponent<HandsComponent>(wrestler).Hands["left"] = null;
        Sys<SharedTransformSystem>().SetCoordinates(chair, new EntityCoordinates(Server.Systems.GetEntitySystem<SharedMapSystem>().GetMap(Server.DefaultMap), new Vector2(50f, 0f)));
        Summon(wrestler, action);
        Assert.Contains(chair, Ents.GetComponent<HandsComponent>(wrestler).Hands.Values);
        // The recall brings the same chair back, with no second shout.
        Assert.Single(shouts);
    }

    [Fact]
    public void SteelChairRefusesInOrderHandlessHoldingTooCloseAndFullHands()
    {
        var item = Spawn("ClothingBeltWrestling");
        var ev = new SummonSteelChairActionEvent { Performer = Spawn() };
        // The belt is not worn and the performer has no hands, so the event stays unhandled and no
        // popup appears.
        Ents.RaiseLocalEvent(item, ref ev);
        Assert.False(ev.Handled);
        Assert.Empty(Popups);

        var (wrestler, wrestlerItem, action) = Wrestler();
        var summoner = Ents.GetComponent<SteelChairSummonComponent>(wrestlerItem);
        var hands = Sys<SharedHandsSystem>();
        var chair = Spawn("ChairFoldingSteel", 5f);
        summoner.Chair = chair;
        // The chair spawns at x 5 and is picked up. While it is held, the summon refuses with
        // already-holding.
        hands.TryPickupAnyHand(wrestler, chair);
        Summon(wrestler, action);
        Assert.Equal("steel-chair-already-holding", Popups.Last());

        hands.TryDrop(wrestler, chair);
        Summon(wrestler, action);
        // Once dropped, the chair lies by the wrestler, and the refusal becomes too-close.
        Assert.Equal("steel-chair-too-close", Popups.Last());

        summoner.Chair = null;
        hands.TryPickupAnyHand(wrestler, Spawn());
        hands.TryPickupAnyHand(wrestler, Spawn());
        Summon(wrestler, action);
        // With no chair recorded and both hands holding items, the summon refuses for full hands
        // and still records no chair.
        Assert.Equal("steel-chair-hands-full", Popups.Last());
        Assert.Null(summoner.Chair);
    }

    [Fact]
    public void DemonDevoursTheHeartOrElseHandsAndFeetOrNothing()
    {
        var demon = Spawn("MobSlaughterDemon");
        var body = Sys<Content.Shared.Body.Systems.SharedBodySystem>();

        var victim = Spawn("MobHuman");
        // The human's single heart organ is the first thing devoured.
        var heart = body.GetBodyOrganEntityComps<HeartComponent>(victim).Single().Owner;
        var ev = new SlaughterDevourAttemptEvent(demon);
        Ents.RaiseLocalEvent(victim, ref ev);
        // One tick lets the heart's deletion take effect before it is checked.
        Ticks(1);
        Assert.True(ev.Handled);
        Assert.False(Ents.EntityExists(heart));
        Assert.Contains("slaughter-devour-heart-self", Popups);
        // Taking the heart leaves two hands and two feet, 4 in all.
        Assert.Equal(4, body.GetBodyChildrenOfType(victim, BodyPartType.Hand).Count() + body.GetBodyChildrenOfType(victim, BodyPartType.Foot).Count());

        // A silicon counts as heartless: it loses its hands and feet, then has nothing left.
        var silicon = Spawn("MobHuman");
        Ents.AddComponent<SiliconComponent>(silicon);
        ev = new SlaughterDevourAttemptEvent(demon);
        Ents.RaiseLocalEvent(silicon, ref ev);
        Assert.True(ev.Handled);
        Assert.Empty(body.GetBodyChildrenOfType(silicon, BodyPartType.Hand));
        Assert.Empty(body.GetBodyChildrenOfType(silicon, BodyPartType.Foot));
        Assert.Contains("slaughter-devour-limbs-self", Popups);
        ev = new SlaughterDevourAttemptEvent(demon);
        Ents.RaiseLocalEvent(silicon, ref ev);
        // With no heart, hands or feet left, the attempt is cancelled instead of handled.
        Assert.True(ev.Cancelled);
        Assert.Equal("slaughter-devour-nothing-left", Popups.Last());

        // Neither a laughter demon nor someone who is no demon takes anything.
        Ents.GetComponent<SlaughterDemonComponent>(demon).IsLaughter = true;
        var other = Spawn("MobHuman");
        foreach (var devourer in new[] { demon, Spawn() })
        {
            ev = new SlaughterDevourAttemptEvent(devourer);
            Ents.RaiseLocalEvent(other, ref ev);
            // Both devourers leave the event neither handled nor cancelled.
            Assert.False(ev.Handled || ev.Cancelled);
        }

        // The untouched human keeps its one heart.
        Assert.Single(body.GetBodyOrganEntityComps<HeartComponent>(other));
    }

    private EntityUid DamagedMachine()
    {
        // A bare entity one unit along x, made repairable and damageable.
        var target = Spawn(null, 1f);
        Ents.AddComponent<RepairableComponent>(target);
        // Twenty heat damage, which a normal weld removes.
        Ents.AddComponent<DamageableComponent>(target).Damage.DamageDict["Heat"] = FixedPoint2.New(20);
        return target;
    }

    [Fact]
    public void WeldbotRepairsOrWhenEmaggedDamagesAndRefusesTheUndamaged()
    {
        var bot = Spawn("MobWeldbot");
        var target = DamagedMachine();
        var ev = new UserActivateInWorldEvent(bot, target, true);
        Ents.RaiseLocalEvent(bot, ev);
        Assert.True(ev.Handled);
        // Starting the weld spawns one spark effect, which the bot tracks in SpawnedEffects.
        var spark = Ents.GetComponent<WeldingSparksComponent>(bot).SpawnedEffects.Values.Single();
        Assert.Equal("EffectWeldSparks", Ents.GetComponent<MetaDataComponent>(spark).EntityPrototype!.ID);

        // After 91 ticks the weld is done: the spark is gone, the damage is healed to zero and one
        // sound plays from the target.
        Ticks(91);
        Assert.False(Ents.EntityExists(spark));
        Assert.Equal(FixedPoint2.Zero, Ents.GetComponent<DamageableComponent>(target).Damage.GetTotal());
        Assert.Equal(target, Sys<SharedAudioSystem>().Played.Single().Source);

        ev = new UserActivateInWorldEvent(bot, target, true);
        Ents.RaiseLocalEvent(bot, ev);
        // The target is undamaged now, so a normal bot leaves the activation unhandled.
        Assert.False(ev.Handled);

        // Emagged, the bot accepts the undamaged target, and its weld raises the damage from 0 to
        // 20.
        Ents.AddComponent<EmaggedComponent>(bot);
        ev = new UserActivateInWorldEvent(bot, target, true);
        Ents.RaiseLocalEvent(bot, ev);
        Ticks(91);
        Assert.Equal(FixedPoint2.New(20), Ents.GetComponent<DamageableComponent>(target).Damage.GetTotal());
    }

    [Fact]
    public void WeldbotWeldIsCancelledWhenItMoves()
    {
        var bot = Spawn("MobWeldbot");
        var target = DamagedMachine();
        Ents.RaiseLocalEvent(bot, new UserActivateInWorldEvent(bot, target, true));
        Ticks(1);
        // Moving the bot 3 units from its start, one tick into the weld, cancels it.
        Sys<SharedTransformSystem>().SetCoordinates(bot, new EntityCoordinates(Ents.GetComponent<TransformComponent>(bot).ParentUid, new Vector2(3f, 0f)));
        Ticks(1);
        // The sparks are cleared at once, and 91 more ticks leave the 20 damage unchanged.
        Assert.Empty(Ents.GetComponent<WeldingSparksComponent>(bot).SpawnedEffects);
        Ticks(91);
        Assert.Equal(FixedPoint2.New(20), Ents.GetComponent<DamageableComponent>(target).Damage.GetTotal());
    }

    [Fact]
    public void CrewletGestationGuidebookTextGivesChanceAndDose()
    {
        var effect = new CrewletGestationEntityEffect { Probability = 0.5f };
        // Probability 0.5 appears as the chance. The dose of 10 is not set here, so it comes from
        // the effect's defaults.
        Assert.Equal("entity-effect-guidebook-crewlet-gestation (chance: 0.5, dose: 10)",
            effect.EntityEffectGuidebookText(Server.Prototypes, Server.Systems));
    }
}
