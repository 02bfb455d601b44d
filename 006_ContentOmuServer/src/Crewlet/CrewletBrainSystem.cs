using System.Linq;
using System.Numerics;
using Content.Server._DV.Paper;
using Content.Server.Administration.Logs;
using Content.Server.Chat.Systems;
using Content.Server.NPC.Components;
using Content.Server.NPC.Systems;
using Content.Server.VendingMachines;
using Content.Server.Verbs;
using Content.Shared.Nutrition.Components;
using Content.Shared.Actions;
using Content.Shared.Actions.Components;
using Content.Shared.Actions.Events;
using Content.Shared.Bed.Sleep;
using Content.Shared.Buckle;
using Content.Shared.Buckle.Components;
using Content.Shared.Chemistry.EntitySystems;
using Content.Shared.Ghost;
using Content.Shared.Examine;
using Content.Shared.Inventory;
using Content.Shared.Item;
using Content.Shared.Item.ItemToggle;
using Content.Shared.Storage.Components;
using Content.Shared.Storage.EntitySystems;
using Content.Omu.Common.Paper;
using Content.Omu.Shared.Crewlet;
using Content.Shared.Access.Systems;
using Content.Shared.ActionBlocker;
using Content.Shared.Anomaly.Components;
using Content.Shared.CombatMode;
using Content.Shared.Climbing.Components;
using Content.Shared.Cuffs;
using Content.Shared.Doors.Components;
using Content.Shared.DoAfter;
using Content.Shared.Fluids.Components;
using Content.Shared.Fluids;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Humanoid;
using Content.Shared.Interaction;
using Content.Shared.Interaction.Components;
using Content.Shared.Magic.Events;
using Content.Shared.Coordinates;
using Content.Shared.Maps;
using Content.Shared.Mind;
using Content.Shared.Mobs.Systems;
using Content.Shared.Mobs.Components;
using Content.Shared.Movement.Pulling.Systems;
using Content.Shared.Movement.Systems;
using Content.Shared.Nutrition.EntitySystems;
using Content.Shared.Pointing;
using Content.Shared.Power.EntitySystems;
using Content.Shared.Popups;
using Content.Shared.Sound.Components;
using Content.Shared.Stunnable;
using Content.Shared.VendingMachines;
using Content.Shared.Weapons.Melee;
using Content.Shared.Whitelist;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Containers;
using Robust.Shared.Map;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Crewlet;

/// This is the brain - a throttled few actions a minute, picked from a
/// weighted list that reads the room around them.
///
/// Hitting a crewlet stirs it after a while. Being dropped, cuffed in,
/// or climbed in ruin whatever it was doing. Whatever it was doing
/// decides which, and the stage science has put it on decides how long it
/// takes. It never switches by itself - nothing can switch it on, or off.
public sealed partial class CrewletBrainSystem : EntitySystem
{
    // How far a target can sit off the aimed spot and still be the one
    // being aimed at.
    private const float AimRadius = 0.6f;

    [Dependency] private readonly IAdminLogManager _adminLog = default!;
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly IMapManager _mapManager = default!;
    [Dependency] private readonly IPrototypeManager _proto = default!;
    [Dependency] private readonly IRobustRandom _random = default!;
    [Dependency] private readonly AccessReaderSystem _accessReader = default!;
    [Dependency] private readonly ActionBlockerSystem _actionBlocker = default!;
    [Dependency] private readonly ChatSystem _chat = default!;
    [Dependency] private readonly CommonSignatureFontSystem _signatureFont = default!;
    [Dependency] private readonly CrewletMergeSystem _merge = default!;
    [Dependency] private readonly CrewletReputationSystem _reputation = default!;
    [Dependency] private readonly CrewletSystem _crewlet = default!;
    [Dependency] private readonly EntityLookupSystem _lookup = default!;
    [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;
    [Dependency] private readonly ExamineSystemShared _examine = default!;
    [Dependency] private readonly HungerSystem _hunger = default!;
    [Dependency] private readonly IngestionSystem _ingestion = default!;
    [Dependency] private readonly InventorySystem _inventory = default!;
    [Dependency] private readonly ItemToggleSystem _itemToggle = default!;
    [Dependency] private readonly MobStateSystem _mobState = default!;
    [Dependency] private readonly NPCSteeringSystem _steering = default!;
    [Dependency] private readonly PullingSystem _pulling = default!;
    [Dependency] private readonly RotateToFaceSystem _rotate = default!;
    [Dependency] private readonly SharedActionsSystem _actions = default!;
    [Dependency] private readonly SharedAppearanceSystem _appearance = default!;
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedBuckleSystem _buckle = default!;
    [Dependency] private readonly SharedCombatModeSystem _combat = default!;
    [Dependency] private readonly SharedContainerSystem _container = default!;
    [Dependency] private readonly SharedCuffableSystem _cuffable = default!;
    [Dependency] private readonly SharedDoAfterSystem _doAfter = default!;
    [Dependency] private readonly SharedEntityStorageSystem _entityStorage = default!;
    [Dependency] private readonly SharedHandsSystem _hands = default!;
    [Dependency] private readonly SharedIdCardSystem _idCard = default!;
    [Dependency] private readonly SharedInteractionSystem _interaction = default!;
    [Dependency] private readonly SharedMapSystem _map = default!;
    [Dependency] private readonly SharedMeleeWeaponSystem _melee = default!;
    [Dependency] private readonly SharedMoverController _mover = default!;
    [Dependency] private readonly SharedPointingSystem _pointing = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;
    [Dependency] private readonly SharedPowerReceiverSystem _power = default!;
    [Dependency] private readonly SharedPuddleSystem _puddle = default!;
    [Dependency] private readonly SharedSolutionContainerSystem _solutions = default!;
    [Dependency] private readonly SharedStunSystem _stun = default!;
    [Dependency] private readonly SharedTransformSystem _transform = default!;
    [Dependency] private readonly SharedUserInterfaceSystem _ui = default!;
    [Dependency] private readonly SignatureSystem _signature = default!;
    [Dependency] private readonly SleepingSystem _sleeping = default!;
    [Dependency] private readonly TurfSystem _turf = default!;
    [Dependency] private readonly VendingMachineSystem _vending = default!;
    [Dependency] private readonly VerbSystem _verbs = default!;

    // No partial queries to pay for.
    private EntityQuery<AnomalyComponent> _anomalyQuery;
    private EntityQuery<ClimbableComponent> _climbableQuery;
    private EntityQuery<CrewletComponent> _crewletQuery;
    private EntityQuery<DoorComponent> _doorQuery;
    private EntityQuery<EdibleComponent> _edibleQuery;
    private EntityQuery<EmitSoundOnUseComponent> _hornQuery;
    private EntityQuery<EntityStorageComponent> _entityStorageQuery;
    private EntityQuery<GhostComponent> _ghostQuery;
    private EntityQuery<HumanoidAppearanceComponent> _humanoidQuery;
    private EntityQuery<InteractionPopupComponent> _popupQuery;
    private EntityQuery<ItemComponent> _itemQuery;
    private EntityQuery<MobStateComponent> _mobStateQuery;
    private EntityQuery<CrewletOwnerComponent> _ownerQuery;
    private EntityQuery<NPCSteeringComponent> _steeringQuery;
    private EntityQuery<PuddleComponent> _puddleQuery;
    private EntityQuery<SleepingComponent> _sleepingQuery;
    private EntityQuery<StrapComponent> _strapQuery;
    private EntityQuery<VendingMachineComponent> _vendingQuery;
    private EntityQuery<Content.Shared.Inventory.VirtualItem.VirtualItemComponent> _virtualItemQuery;
    private EntityQuery<Content.Shared.Wall.WallMountComponent> _wallMountQuery;

    private const CrewletFacts BondFacts = CrewletFacts.Liked | CrewletFacts.Disliked | CrewletFacts.Owner;

    // The last interaction a hand had, and the tick it happened on.
    private (EntityUid User, GameTick At) _useInHand;

    // How many times over it tries before settling for wherever it got, and
    // how near somewhere has to get to count as there.
    private const int WanderAttempts = 3;
    private const float RefugeMargin = 0.5f;
    private const float RefugeArrival = 0.25f;

    // The attempts spent before the spot or the ghost gives up.
    private const int PickAttempts = 3;

    // The font name every head in the game uses, and the crayon a signature
    // is meant to be made with.
    private const string DefaultSignatureFont = "Default";
    private const string CrayonDecalTag = "crayon";

    // The facts the reflex notices, as one set so the read is one lookup.
    private const CrewletFacts ReflexFacts = CrewletFacts.Critical | CrewletFacts.Dead | CrewletFacts.Helpless | CrewletFacts.Cuffed;

    // Scratch sets for lookups, cleared before and after each use.
    private readonly HashSet<Entity<HumanoidAppearanceComponent>> _aimed = [];

    /// <summary>
    /// RunMop also uses this set, so it is cleared before and after each sweep as well.
    /// </summary>
    private readonly HashSet<EntityUid> _scan = [];

    /// Start the thing it picked, the clock on that thing and the state that
    /// goes with it. Anything it was doing before is dropped with it.
    private bool Begin(Entity<CrewletBrainComponent> ent, EntityUid? picked, float range, TimeSpan now)
    {
        // A null pick ends the goal here. Callers take false to mean End has already run, and stop
        // for this tick.
        if (picked is not { } entity)
        {
            End(ent);
            return false;
        }

        ent.Comp.Target = entity;
        // The cooldown starts when the target is picked. A target it never reaches still sits out
        // the cooldown.
        Cooldown(ent, entity, ent.Comp.TargetCooldown, now);
        Approach(ent, entity, range, now);
        return true;
    }

    /// Carry on with what it is doing once it has got there. Nothing else
    /// decides anything, and nothing hurts it halfway there.
    private bool Reach(Entity<CrewletBrainComponent> ent, TimeSpan now, out EntityUid target)
    {
        target = default;

        // A target that is gone or no longer Present ends the goal mid-way.
        if (ent.Comp.Target is not { } picked || !Present(picked))
        {
            End(ent);
            return false;
        }

        target = picked;

        // Once past Approach, it never moves again. Later steps act from wherever it stands.
        if (ent.Comp.Step != CrewletStep.Approach)
            return true;

        switch (Move(ent, now))
        {
            case CrewletMove.Moving:
                return false;
            case CrewletMove.Arrived:
                ent.Comp.Step = CrewletStep.Act;
                return true;
            // Any result other than Moving or Arrived drops the goal instead of retrying.
            default:
                End(ent);
                return false;
        }
    }

    private void RunHug(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        if (ent.Comp.Step == CrewletStep.Wait)
        {
            if (now >= ent.Comp.StepEnds)
                End(ent);

            return;
        }

        // When Begin returns false, End has already run.
        if (ent.Comp.Step == CrewletStep.Pick && !Begin(ent, PickPerson(ent, true, now), ent.Comp.MeleeRange, now))
            return;

        if (!Reach(ent, now, out var target))
            return;

        Interact(ent, target);
        // The Wait step above holds it until HugRest passes. The goal ends on the tick after.
        WaitFor(ent, ent.Comp.HugRest, now);
    }

    private void RunLoot(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        if (ent.Comp.Step == CrewletStep.Pick)
        {
            // With hands already full there is nothing to pick up. Whatever it holds stays the
            // thing it gives away.
            if (HeldItem(ent) != null)
            {
                End(ent);
                return;
            }

            if (PickNearest(ent, ent.Comp.Items, CrewletPick.Loot, now) is not { } picked)
            {
                End(ent);
                return;
            }

            // It points at the item before walking to it.
            Point(ent, picked);
            // Begin's result is not needed here. Picked is not null, so Begin always succeeds.
            Begin(ent, picked, ent.Comp.MeleeRange, now);
        }

        if (!Reach(ent, now, out var target))
            return;

        Interact(ent, target);

        // What it walks off with is what it gives away later.
        if (_hands.IsHolding(ent.Owner, target))
            ent.Comp.GiftRecipient = PickRecipient(ent);

        // The goal ends whether or not the pick-up worked. GiftRecipient is only set when it did.
        End(ent);
    }

    private void RunClimb(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        if (ent.Comp.Step == CrewletStep.Wait)
        {
            if (now >= ent.Comp.StepEnds)
                End(ent);

            return;
        }

        if (ent.Comp.Step == CrewletStep.Pick && !Begin(ent, PickNearest(ent, ent.Comp.Tables, CrewletPick.Table, now), ent.Comp.MeleeRange, now))
            return;

        if (!Reach(ent, now, out var target))
            return;

        // The goal ends here only when the alternative use fails.
        if (!UseAlternative(ent, target, now))
            End(ent);
    }

    private void RunKnock(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var comp = ent.Comp;

        // Between taps it stands still rather than walking off and coming
        // back.
        if (comp.Step == CrewletStep.Wait)
        {
            if (now < comp.StepEnds)
                return;

            // Moving to Act rather than Approach makes Reach return true at once. The next tap
            // happens without walking.
            comp.Step = CrewletStep.Act;
        }

        if (comp.Step == CrewletStep.Pick && !Begin(ent, PickNearest(ent, comp.Windows, CrewletPick.Window, now), comp.InteractRange, now))
            return;

        if (!Reach(ent, now, out var target))
            return;

        Interact(ent, target);
        comp.Count++;

        // With KnockCount 3 it taps three times, waits twice between taps, and ends right after
        // the third.
        if (comp.Count >= comp.KnockCount)
        {
            End(ent);
            return;
        }

        WaitFor(ent, comp.KnockInterval, now);
    }

    private void RunPet(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        if (ent.Comp.Step == CrewletStep.Pick && !Begin(ent, PickNearest(ent, ent.Comp.Animals, CrewletPick.Animal, now), ent.Comp.MeleeRange, now))
            return;

        if (!Reach(ent, now, out var target))
            return;

        Interact(ent, target);
        End(ent);
    }

    /// Look somewhere else for a little while, a few times. It says nothing
    /// and leaves nothing behind - it is the one goal that only turns heads.
    private void RunGlance(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var comp = ent.Comp;

        if (comp.Step == CrewletStep.Wait && now < comp.StepEnds)
            return;

        // The check comes before the increment. With GlanceCount 2 it turns twice, and ends when
        // the second wait runs out.
        if (comp.Count >= comp.GlanceCount)
        {
            End(ent);
            return;
        }

        comp.Count++;
        _rotate.TryFaceAngle(ent, _random.NextAngle());
        // Each wait is drawn at random between MinGlanceTime and MaxGlanceTime.
        WaitFor(ent, _random.Next(comp.MinGlanceTime, comp.MaxGlanceTime), now);
    }

    private void RunSit(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        if (ent.Comp.Step == CrewletStep.Pick && !Begin(ent, PickNearest(ent, ent.Comp.Seats, CrewletPick.Seat, now), ent.Comp.MeleeRange, now))
            return;

        if (!Reach(ent, now, out var target))
            return;

        Interact(ent, target);
        End(ent);
    }

    private void RunHonk(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var comp = ent.Comp;

        // The owner is checked on every tick of this goal. Losing it ends the goal even mid-carry.
        if (comp.KnownOwner is not { } owner)
        {
            End(ent);
            return;
        }

        switch (comp.Step)
        {
            case CrewletStep.Pick:
                if (HeldItem(ent) != null)
                {
                    End(ent);
                    return;
                }

                // Unlike the other goals, the pick tick does not fall through to Reach. Walking
                // starts on the next tick.
                Begin(ent, PickNearest(ent, comp.Items, CrewletPick.Horn, now), comp.MeleeRange, now);
                break;

            case CrewletStep.Approach:
            case CrewletStep.Act:
                if (!Reach(ent, now, out var target))
                    return;

                Interact(ent, target);

                // Only something it now holds gets carried over to them.
                if (!_hands.IsHolding(ent.Owner, target))
                {
                    End(ent);
                    return;
                }

                // Count holds the hops still to make.
                comp.Count = comp.HonkHops;
                SetCourse(ent, owner.ToCoordinates(), comp.FollowCloseRange, comp.MoveTimeout, now, CrewletStep.Escort);
                break;

            default:
                // Both Escort and Wait land here. Dropping or losing the item ends the goal at
                // either step.
                if (comp.Target is not { } held || !_hands.IsHolding(ent.Owner, held))
                {
                    End(ent);
                    return;
                }

                if (comp.Step == CrewletStep.Escort)
                {
                    // A hop - up to them, stand there for a little, then off
                    // to them again.
                    switch (Move(ent, now))
                    {
                        case CrewletMove.Moving:
                            return;
                        // Arrival and a failed or timed-out move both lead to the wait. A hop that
                        // never reaches the owner still counts.
                        default:
                            WaitFor(ent, _random.Next(comp.MinHonkWait, comp.MaxHonkWait), now);
                            break;
                    }

                    return;
                }

                if (now < comp.StepEnds)
                    return;

                // Each hop honks only with HonkChance. With HonkHops 3 and HonkChance 0.5 it honks
                // 1.5 times on average.
                if (_random.Prob(comp.HonkChance))
                    Interact(ent, held);

                // The count drops whether or not it honked.
                comp.Count--;

                if (comp.Count <= 0)
                {
                    End(ent);
                    return;
                }

                SetCourse(ent, owner.ToCoordinates(), comp.FollowCloseRange, comp.MoveTimeout, now, CrewletStep.Escort);
                break;
        }
    }

    private void RunMop(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var comp = ent.Comp;

        if (comp.Step == CrewletStep.Wait)
        {
            if (now >= comp.StepEnds)
                End(ent);

            return;
        }

        if (comp.Step == CrewletStep.Pick && !Begin(ent, PickNearest(ent, comp.Puddles, CrewletPick.Puddle, now), comp.MopRange, now))
            return;

        // The target is not used past this point. The sweep goes by a radius around the crewlet
        // itself.
        if (!Reach(ent, now, out _))
            return;

        _audio.PlayPvs(comp.MopSound, ent);

        // One spot at a time - it wipes what is there and has a look again
        // once it has done it.
        _scan.Clear();
        // Uncontained leaves out puddles held inside containers. Every other puddle within
        // MopRadius is matched, not only the picked one.
        _lookup.GetEntitiesInRange(ent.Owner, comp.MopRadius, _scan, LookupFlags.Uncontained);

        foreach (var uid in _scan)
        {
            // Only puddles are deleted. Anything else in the radius is left alone.
            if (_puddleQuery.HasComp(uid))
                QueueDel(uid);
        }

        _scan.Clear();
        // When this wait runs out, the Wait branch above ends the goal. Each mop goal makes one
        // sweep.
        WaitFor(ent, comp.MopWait, now);
    }

    /// Casts it makes are let through, and casts the owner makes are watched.
    private void InitializeCasting()
    {
        SubscribeLocalEvent<CrewletCastComponent, BeforeCastSpellEvent>(OnBeforeCast);
        SubscribeLocalEvent<ActionComponent, ActionPerformedEvent>(OnActionPerformed);
    }

    /// A cast it dreams up is never held back by whatever would stop one.
    private static void OnBeforeCast(Entity<CrewletCastComponent> ent, ref BeforeCastSpellEvent args)
    {
        // Setting the flag to false undoes a cancel from any handler that ran earlier on this
        // event. A handler that runs later can still cancel the cast.
        args.Cancelled = false;
    }

    /// Read off what it just cast and tell the wearer. The ability is the
    /// only place the target is kept, so this is the only chance to say what
    /// it did to who.
    private void OnActionPerformed(Entity<ActionComponent> ent, ref ActionPerformedEvent args)
    {
        var performer = args.Performer;

        // Only performers with a CrewletOwnerComponent are reported. Anyone else's casts pass
        // unseen.
        if (!_ownerQuery.TryComp(performer, out var owner))
            return;

        // An action held by anyone other than the wearer only counts when it
        // sits on a mind.
        if (ent.Comp.Container is { } dream && dream != performer && !HasComp<MindComponent>(dream))
            return;

        // An action with no event behind it has no target to read, so nothing is reported.
        if (_actions.GetEvent(ent) is not { } cast)
            return;

        // A world-targeted cast has no entity in it - the thing it was aimed
        // at is where it stood.
        EntityUid? target = cast switch
        {
            EntityTargetActionEvent entity => entity.Target,
            WorldTargetActionEvent world when world.Entity is { } standing => standing,
            WorldTargetActionEvent world when world.Target.IsValid(EntityManager) => StandingAt(world.Target, performer),
            _ => performer,
        };

        // Only a world cast at a spot with no other humanoid near it gets here. It is still
        // reported, as Floor, with the performer standing in as the one it touched.
        if (target is not { } resolved)
        {
            Witness(
                (performer, owner),
                CrewletToolAction.Floor,
                null,
                performer,
                ability: ent);

            return;
        }

        // Anything that is neither entity- nor world-targeted, and a world cast with no entity and
        // an invalid spot, falls back to the performer. Those are reported as Self.
        Witness(
            (performer, owner),
            resolved == performer ? CrewletToolAction.Self : CrewletToolAction.Cast,
            null,
            resolved,
            ability: ent);
    }

    /// Who is standing where it was aimed. Somewhere nobody is standing is
    /// nobody.
    private EntityUid? StandingAt(EntityCoordinates spot, EntityUid performer)
    {
        // Both sets are shared fields. A stale entry from an earlier call would be read as
        // standing here, hence the clear before and after.
        _aimed.Clear();
        // The set's element type limits the lookup to humanoids. Someone 0.5 from the aimed spot
        // counts; someone 0.7 away does not.
        _lookup.GetEntitiesInRange(spot, AimRadius, _aimed);

        EntityUid? found = null;

        // HashSet order is unspecified, so when two humanoids are inside AimRadius, which one is
        // reported is arbitrary. The caster is never the one picked.
        foreach (var humanoid in _aimed)
        {
            if (humanoid.Owner == performer)
                continue;

            found = humanoid;
            break;
        }

        _aimed.Clear();
        return found;
    }

    /// Whether it can learn a thing off the wearer. Something it starts out
    /// with, or something it has let go of to learn something else, never
    /// count.
    private bool Learnable(Entity<CrewletBrainComponent> ent, EntityUid action, EntProtoId ability)
    {
        // The blacklist is matched against the event's type name, not its prototype.
        if (_actions.GetEvent(action) is not { } cast || ent.Comp.CastBlacklist.Contains(cast.GetType().Name))
            return false;

        foreach (var have in _actions.GetActions(ent))
        {
            // A same-prototype action without CrewletCastComponent is one it already has by
            // itself, and learning it would give a second copy. Learned copies carry that
            // component, so they never block.
            if (!HasComp<CrewletCastComponent>(have) && PrototypeOf(have) == ability)
                return false;
        }

        return true;
    }

    /// Whether the cast it learned for this ability can be used right now.
    /// One it never learned holds nothing back.
    private bool CastReady(CrewletBrainComponent brain, EntProtoId ability)
    {
        // Both a stored entry and a live action are needed to hold anything back. An entry whose
        // action is gone also counts as ready.
        if (brain.Casts.TryGetValue(ability, out var have)
            && _actions.GetAction(have) is { } action)
        {
            return _actions.ValidAction(action);
        }

        return true;
    }

    /// How far the crewlet has to get before this can reach what it is aimed
    /// at - the dreamt-up action's own range, never more than its own limit.
    private float CastReach(CrewletBrainComponent brain, EntProtoId ability)
    {
        // A missing prototype, no TargetActionComponent, or a range of zero or less all fall back
        // to CastRange.
        if (!_proto.TryIndex(ability, out var prototype)
            || !prototype.TryGetComponent(out Content.Shared.Actions.Components.TargetActionComponent? target, EntityManager.ComponentFactory)
            || target.Range <= 0f)
        {
            return brain.CastRange;
        }

        // With an action range of 10 and a CastRange of 4 it needs 4. With an action range of 2 it
        // needs 2.
        return MathF.Min(target.Range, brain.CastRange);
    }
}
