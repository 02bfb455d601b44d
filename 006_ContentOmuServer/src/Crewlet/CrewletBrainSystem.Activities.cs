/*
 * Chooses and runs one crewlet brain's current activity. Triggered checks the wanted activities in
 * a fixed priority order and returns the winner without switching. Run sends the active activity
 * to its handler. Switch, End and Fail handle transitions, cooldowns and cleanup. The handlers
 * share per-brain state on the component, mainly Step, StepEnds, Count, Target and Candidate, and
 * pause through WaitFor. The same partial class also opens doors along a route, escapes
 * containers, buckles and pulls, makes random wake rolls, and passes owner interactions to
 * Witness.
 */
using Content.Omu.Shared.Crewlet;
using Content.Server.Instruments;
using Content.Server.NPC.Components;
using Content.Server.NPC.Pathfinding;
using Content.Shared.Chat;
using Content.Shared.Cuffs.Components;
using Content.Shared.DoAfter;
using Content.Shared.Doors.Components;
using Content.Shared.Instruments;
using Content.Shared.Interaction;
using Content.Shared.Interaction.Events;
using Content.Shared.Movement.Pulling.Components;
using Content.Shared.Prying.Systems;
using Content.Shared.Storage;
using Content.Shared.Verbs;
using Robust.Shared.GameObjects;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Random;

namespace Content.Omu.Server.Crewlet;

public sealed partial class CrewletBrainSystem : EntitySystem
{
    /// <summary>
    /// Returns the highest-priority activity that now wants to start, or the current one if none
    /// does; the caller decides whether to switch.
    /// </summary>
    private CrewletActivity Triggered(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var comp = ent.Comp;
        var current = comp.Activity;
        // Each check runs only when the candidate's enum value is lower than the current
        // activity's. A running activity is therefore never replaced by one of equal or higher
        // value. When several are wanted, the order of these checks decides which one wins.
        if (current > CrewletActivity.Escape && WantsEscape(ent, now))
            return CrewletActivity.Escape;
        if (current > CrewletActivity.Unbuckle && WantsUnbuckle(ent, now))
            return CrewletActivity.Unbuckle;
        if (current > CrewletActivity.BreakPull && WantsBreakPull(ent, now))
            return CrewletActivity.BreakPull;
        if (current > CrewletActivity.Retaliate && WantsRetaliate(ent, now))
            return CrewletActivity.Retaliate;
        // Rest and Stay have no Wants helper: each stays wanted while now is before its RestUntil
        // or StayUntil timestamp.
        if (current > CrewletActivity.Rest && now < comp.RestUntil)
            return CrewletActivity.Rest;
        if (current > CrewletActivity.Stay && now < comp.StayUntil)
            return CrewletActivity.Stay;
        if (current > CrewletActivity.Merge && WantsMerge(ent, now))
            return CrewletActivity.Merge;
        if (current > CrewletActivity.Recall && WantsRecall(ent, now))
            return CrewletActivity.Recall;
        if (current > CrewletActivity.CatchUp && WantsCatchUp(ent, now))
            return CrewletActivity.CatchUp;
        if (current > CrewletActivity.Mourn && WantsMourn(ent, now))
            return CrewletActivity.Mourn;
        if (current > CrewletActivity.Worry && WantsWorry(ent, now))
            return CrewletActivity.Worry;
        if (current > CrewletActivity.Deliver && WantsDeliver(ent, now))
            return CrewletActivity.Deliver;
        if (current > CrewletActivity.Fetch && WantsFetch(ent, now))
            return CrewletActivity.Fetch;
        if (current > CrewletActivity.Reflex && WantsReflex(ent, now))
            return CrewletActivity.Reflex;
        if (current > CrewletActivity.HugReaction && WantsHugReaction(ent, now))
            return CrewletActivity.HugReaction;
        if (current > CrewletActivity.Jealous && WantsJealous(ent, now))
            return CrewletActivity.Jealous;
        if (current > CrewletActivity.Stare && WantsStare(ent, now))
            return CrewletActivity.Stare;
        if (current > CrewletActivity.Dance && WantsDance(ent, now))
            return CrewletActivity.Dance;
        if (current > CrewletActivity.Greet && WantsGreet(ent, now))
            return CrewletActivity.Greet;
        if (current > CrewletActivity.Recognize && WantsRecognize(ent, now))
            return CrewletActivity.Recognize;
        if (current > CrewletActivity.Hello && WantsHello(ent, now))
            return CrewletActivity.Hello;
        if (current > CrewletActivity.Shadow && WantsShadow(ent, now))
            return CrewletActivity.Shadow;
        if (current > CrewletActivity.WakeSleeper && WantsWakeSleeper(ent, now))
            return CrewletActivity.WakeSleeper;
        // Tag is gated by IdleTier instead of a rank comparison, and WantsTagged takes no time
        // argument.
        if (IdleTier(comp) && WantsTagged(ent))
            return CrewletActivity.Tag;
        if (current > CrewletActivity.Follow && WantsFollow(ent, now))
            return CrewletActivity.Follow;
        if (current > CrewletActivity.Eat && WantsEat(ent, now))
            return CrewletActivity.Eat;
        if (current > CrewletActivity.KeepAway && WantsKeepAway(ent, now))
            return CrewletActivity.KeepAway;
        // Nothing outranked the current activity, so it is returned unchanged.
        return current;
    }

    /// <summary>
    /// Follow and CatchUp share RunFollow, and Reflex, Tinker and Habit share RunTinker. Mimic is
    /// the only handler called without the time. None, or any value without a case, does nothing
    /// here.
    /// </summary>
    private void Run(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        switch (ent.Comp.Activity)
        {
            case CrewletActivity.Escape:
                RunEscape(ent, now);
                break;
            case CrewletActivity.Unbuckle:
                RunUnbuckle(ent, now);
                break;
            case CrewletActivity.BreakPull:
                RunBreakPull(ent, now);
                break;
            case CrewletActivity.Retaliate:
                RunRetaliate(ent, now);
                break;
            case CrewletActivity.Rest:
                RunRest(ent, now);
                break;
            case CrewletActivity.Stay:
                RunStay(ent, now);
                break;
            case CrewletActivity.Merge:
                RunMerge(ent, now);
                break;
            case CrewletActivity.Recall:
                RunRecall(ent, now);
                break;
            case CrewletActivity.Follow:
            case CrewletActivity.CatchUp:
                RunFollow(ent, now);
                break;
            case CrewletActivity.Mourn:
                RunMourn(ent, now);
                break;
            case CrewletActivity.Worry:
                RunWorry(ent, now);
                break;
            case CrewletActivity.Hello:
                RunHello(ent, now);
                break;
            case CrewletActivity.Deliver:
                RunDeliver(ent, now);
                break;
            case CrewletActivity.Fetch:
                RunFetch(ent, now);
                break;
            case CrewletActivity.HugReaction:
                RunHugReaction(ent, now);
                break;
            case CrewletActivity.Jealous:
                RunJealous(ent, now);
                break;
            case CrewletActivity.Stare:
                RunStare(ent, now);
                break;
            case CrewletActivity.Dance:
                RunDance(ent, now);
                break;
            case CrewletActivity.Greet:
                RunGreet(ent, now);
                break;
            case CrewletActivity.Recognize:
                RunRecognize(ent, now);
                break;
            case CrewletActivity.Shadow:
                RunShadow(ent, now);
                break;
            case CrewletActivity.WakeSleeper:
                RunWakeSleeper(ent, now);
                break;
            case CrewletActivity.KeepAway:
                RunKeepAway(ent, now);
                break;
            case CrewletActivity.Hug:
                RunHug(ent, now);
                break;
            case CrewletActivity.Loot:
                RunLoot(ent, now);
                break;
            case CrewletActivity.Dress:
                RunDress(ent, now);
                break;
            case CrewletActivity.Climb:
                RunClimb(ent, now);
                break;
            case CrewletActivity.Knock:
                RunKnock(ent, now);
                break;
            case CrewletActivity.Punch:
                RunPunch(ent, now);
                break;
            case CrewletActivity.Hunt:
                RunHunt(ent, now);
                break;
            case CrewletActivity.Pickpocket:
                RunPickpocket(ent, now);
                break;
            case CrewletActivity.Pet:
                RunPet(ent, now);
                break;
            case CrewletActivity.Glance:
                RunGlance(ent, now);
                break;
            case CrewletActivity.Sit:
                RunSit(ent, now);
                break;
            case CrewletActivity.Honk:
                RunHonk(ent, now);
                break;
            case CrewletActivity.Mop:
                RunMop(ent, now);
                break;
            case CrewletActivity.Mimic:
                RunMimic(ent);
                break;
            case CrewletActivity.Tag:
                RunTag(ent, now);
                break;
            case CrewletActivity.Reflex:
            case CrewletActivity.Tinker:
            case CrewletActivity.Habit:
                RunTinker(ent, now);
                break;
            case CrewletActivity.Eat:
                RunEat(ent, now);
                break;
            case CrewletActivity.Wander:
                RunWander(ent, now);
                break;
            case CrewletActivity.Idle:
                RunIdle(ent, now);
                break;
        }
    }

    /// <summary>
    /// Candidate is read before End because End clears it; the saved value becomes the new Target.
    /// The cooldown starts at the switch, not at the finish. With a 30 s cooldown and now at 100 s,
    /// the activity is next ready at 130 s, however long it runs.
    /// </summary>
    private void Switch(Entity<CrewletBrainComponent> ent, CrewletActivity next, TimeSpan now)
    {
        var target = ent.Comp.Candidate;
        End(ent);
        ent.Comp.Activity = next;
        ent.Comp.Target = target;
        if (ent.Comp.ActivityCooldowns.TryGetValue(next, out var cooldown))
            ent.Comp.ActivityReadyAt[next] = now + cooldown;
    }

    /// <summary>
    /// Tears down whatever the current activity left behind and resets the brain to None at Step
    /// Start. Switch relies on this before it sets the new activity.
    /// </summary>
    private void End(Entity<CrewletBrainComponent> ent)
    {
        StopMoving(ent);
        // A Shadow activity that reached its Act step calls Rise before being dropped.
        if (ent.Comp.Activity == CrewletActivity.Shadow && ent.Comp.Step == CrewletStep.Act)
            Rise(ent);
        if (ent.Comp.ActivityDoAfter is { } doAfter)
        {
            // The field is cleared first, and the do-after is cancelled only if it is still
            // running.
            ent.Comp.ActivityDoAfter = null;
            if (_doAfter.GetStatus(doAfter) == DoAfterStatus.Running)
                _doAfter.Cancel(doAfter);
        }
        // A formed tool is deleted. Only when there is no formed tool can a tinkering activity
        // drop the target it holds, and only if there is no retaliation target.
        if (ent.Comp.FormedTool is { } tool)
        {
            ent.Comp.FormedTool = null;
            QueueDel(tool);
        }
        else if (Tinkering(ent.Comp.Activity) &&
                 ent.Comp.RetaliationTarget is null &&
                 ent.Comp.Target is { } gift &&
                 _hands.IsHolding(ent.Owner, gift))
        {
            _hands.TryDrop(ent.Owner, gift);
        }
        if (ent.Comp.InCombat)
        {
            ent.Comp.InCombat = false;
            _combat.SetInCombatMode(ent, false);
        }
        // The gift recipient is forgotten only once the hands are empty.
        if (HeldItem(ent) is null)
            ent.Comp.GiftRecipient = null;
        ent.Comp.Activity = CrewletActivity.None;
        ent.Comp.Step = CrewletStep.Start;
        ent.Comp.Target = null;
        ent.Comp.Candidate = null;
        ent.Comp.Count = 0;
        ent.Comp.Chain = 0;
        ent.Comp.ChainTargets.Clear();
        ent.Comp.Mixup = null;
    }

    private static bool Tinkering(CrewletActivity activity)
    {
        return activity switch
        {
            CrewletActivity.Reflex => true,
            CrewletActivity.Tinker => true,
            CrewletActivity.Habit => true,
            _ => false,
        };
    }

    /// <summary>
    /// Activity is read before End, because End resets it to None. The retry time only ever moves
    /// later. With FailureCooldown 10 s and now at 50 s: an existing ready time of 70 s is kept,
    /// and 55 s becomes 60 s.
    /// </summary>
    private void Fail(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var activity = ent.Comp.Activity;
        var retry = now + ent.Comp.FailureCooldown;
        if (!ent.Comp.ActivityReadyAt.TryGetValue(activity, out var ready) || ready < retry)
            ent.Comp.ActivityReadyAt[activity] = retry;
        End(ent);
    }

    private bool IsReady(CrewletBrainComponent brain, CrewletActivity activity, TimeSpan now)
    {
        // An activity with no recorded ready time counts as ready.
        return !brain.ActivityReadyAt.TryGetValue(activity, out var ready) || now >= ready;
    }

    /// <summary>
    /// Handlers treat Step Wait with now before StepEnds as "still pausing" and return early.
    /// </summary>
    private void WaitFor(Entity<CrewletBrainComponent> ent, TimeSpan duration, TimeSpan now)
    {
        StopMoving(ent);
        ent.Comp.Step = CrewletStep.Wait;
        ent.Comp.StepEnds = now + duration;
    }

    private void Interact(Entity<CrewletBrainComponent> ent, EntityUid target)
    {
        // Both the combat system and the brain's InCombat flag are turned off before the
        // interaction, so they stay in step.
        if (_combat.IsInCombatMode(ent))
            _combat.SetInCombatMode(ent, false);
        ent.Comp.InCombat = false;
        _interaction.UserInteraction(ent, Transform(target).Coordinates, target);
    }

    private bool Present(EntityUid? uid)
    {
        // Null, terminating and deleted entities all count as absent.
        return uid is { } value && !TerminatingOrDeleted(value);
    }

    private bool WantsDance(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        // Requires Scanned, the Dance cooldown to have elapsed, and a playing instrument in range.
        return ent.Comp.Scanned && IsReady(ent.Comp, CrewletActivity.Dance, now) && HearsMusic(ent);
    }

    /// <summary>An instrument being played within earshot.</summary>
    private bool HearsMusic(Entity<CrewletBrainComponent> ent)
    {
        // Scans every active instrument and returns on the first one that is playing within
        // MusicRange of the crewlet's map position.
        var here = _transform.GetMapCoordinates(ent);
        var instruments = EntityQueryEnumerator<ActiveInstrumentComponent, InstrumentComponent, TransformComponent>();
        while (instruments.MoveNext(out var uid, out _, out var instrument, out var xform))
        {
            if (!instrument.Playing)
                continue;
            if (_transform.GetMapCoordinates(uid, xform).InRange(here, ent.Comp.MusicRange))
                return true;
        }
        return false;
    }

    /// <summary>Turns and waves along to the music.</summary>
    private void RunDance(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        // Mid-beat: wait until the beat ends.
        if (brain.Step == CrewletStep.Wait && now < brain.StepEnds)
            return;

        // Ends after DanceBeats beats or as soon as the music stops. The cooldown is set again
        // here, so it counts from the end of the dance rather than from Switch.
        if (brain.Count >= brain.DanceBeats || !HearsMusic(ent))
        {
            if (brain.ActivityCooldowns.TryGetValue(CrewletActivity.Dance, out var cooldown))
                brain.ActivityReadyAt[CrewletActivity.Dance] = now + cooldown;
            End(ent);
            return;
        }

        // Each beat turns the crewlet to Count times 90 degrees: 90, 180, 270, then 360 on beat
        // four. The emote plays only on even beats.
        brain.Count++;
        _rotate.TryFaceAngle(ent, Angle.FromDegrees(brain.Count * 90));
        if (brain.Count % 2 == 0 && brain.DanceEmote is { } emote)
            _chat.TryEmoteWithoutChat(ent, emote, false);
        WaitFor(ent, brain.DanceBeat, now);
    }

    /// <summary>
    /// Returns false when the route is blocked by a door it will not try right now; otherwise true.
    /// While NextDoorTry is in the future it returns true without checking anything.
    /// </summary>
    private bool ClearWay(Entity<CrewletBrainComponent> ent, NPCSteeringComponent steering, TimeSpan now)
    {
        var brain = ent.Comp;
        if (now < brain.NextDoorTry)
            return true;

        // No closed door on the next step clears the remembered door.
        if (DoorAhead(steering) is not { } door)
        {
            brain.Door = null;
            return true;
        }
        // A door out of reach is left for later and does not block the route yet.
        if (DistanceTo(ent, door) > brain.InteractRange)
            return true;
        // The door is still under a per-target cooldown, so the route is blocked.
        if (!TargetReady(brain, door, now))
            return false;

        brain.NextDoorTry = now + brain.DoorTryInterval;
        // Tries are counted per door, and a different door resets the count.
        if (brain.Door != door)
        {
            brain.Door = door;
            brain.DoorTries = 0;
        }
        // Once MaxDoorTries is reached, the crewlet gives up on that door for DoorRetry. With
        // MaxDoorTries 3, three activations are made DoorTryInterval apart, and the next attempt
        // gives up.
        if (brain.DoorTries >= brain.MaxDoorTries)
        {
            brain.Door = null;
            Cooldown(ent, door, brain.DoorRetry, now);
            return false;
        }

        brain.DoorTries++;
        _interaction.InteractionActivate(ent, door, true, true, true, null, true);
        return true;
    }

    /// <summary>A closed door on the tile the route is about to cross.</summary>
    /// <remarks>The route waits at an open door; one still shutting is already crossed.</remarks>
    private EntityUid? DoorAhead(NPCSteeringComponent steering)
    {
        // Only the next breadcrumb in the path is examined, and only if it carries the Door flag.
        if (!steering.CurrentPath.TryPeek(out var poly) ||
            (poly.Data.Flags & PathfindingBreadcrumbFlag.Door) == 0)
            return null;
        // The breadcrumb's graph must be a grid for anchored entities to be looked up.
        if (!TryComp<MapGridComponent>(poly.GraphUid, out var grid))
            return null;

        // Returns the first door anchored in the breadcrumb's box whose state is Closed.
        foreach (var uid in _map.GetLocalAnchoredEntities(poly.GraphUid, grid, poly.Box))
        {
            if (_doorQuery.TryComp(uid, out var door) && door.State == DoorState.Closed)
                return uid;
        }
        return null;
    }

    /// <summary>Whether a door pry is still under way on the entity.</summary>
    private bool PryingDoor(EntityUid uid)
    {
        // An entity with no DoAfterComponent cannot be prying.
        if (!TryComp<DoAfterComponent>(uid, out var doAfters))
            return false;

        foreach (var doAfter in doAfters.DoAfters.Values)
        {
            // Only a DoorPryDoAfterEvent that is neither cancelled nor completed counts.
            if (!doAfter.Cancelled && !doAfter.Completed && doAfter.Args.Event is DoorPryDoAfterEvent)
                return true;
        }
        return false;
    }

    private bool WantsEscape(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        // Wanted whenever the crewlet sits inside any container and Escape is ready.
        return _container.IsEntityInContainer(ent) && IsReady(ent.Comp, CrewletActivity.Escape, now);
    }

    private bool WantsUnbuckle(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        // Buckling is ignored while shadowing.
        return _buckle.IsBuckled(ent) &&
               ent.Comp.Activity != CrewletActivity.Shadow &&
               IsReady(ent.Comp, CrewletActivity.Unbuckle, now);
    }

    private bool WantsBreakPull(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        return _pulling.IsPulled(ent) && IsReady(ent.Comp, CrewletActivity.BreakPull, now);
    }

    /// <summary>Opens or climbs out of whatever holds it, after a short delay.</summary>
    private void RunEscape(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        // Once out of the container, the escape is over.
        if (!_container.TryGetContainingContainer(ent.Owner, out var container))
        {
            End(ent);
            return;
        }

        if (ent.Comp.Step == CrewletStep.Wait && now < ent.Comp.StepEnds)
            return;

        // The first pass, from Start, only schedules a random delay. Each later pass tries to get
        // out and then waits again. Entity storage is opened; an item that has storage drops the
        // crewlet out of its container. Any other holder just causes another wait, until the
        // crewlet leaves or is interrupted.
        if (ent.Comp.Step == CrewletStep.Wait)
        {
            var holder = container.Owner;
            if (_entityStorageQuery.HasComp(holder))
                _entityStorage.TryOpenStorage(ent, holder);
            else if (_itemQuery.HasComp(holder) && HasComp<StorageComponent>(holder))
                _container.TryRemoveFromContainer(ent.Owner, false);
        }

        // The delay is drawn between MinEscapeDelay and MaxEscapeDelay.
        WaitFor(ent, _random.Next(ent.Comp.MinEscapeDelay, ent.Comp.MaxEscapeDelay), now);
    }

    private void RunUnbuckle(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        if (!_buckle.IsBuckled(ent))
        {
            End(ent);
            return;
        }

        // The first call only starts a random delay.
        if (ent.Comp.Step == CrewletStep.Start)
        {
            WaitFor(ent, _random.Next(ent.Comp.MinEscapeDelay, ent.Comp.MaxEscapeDelay), now);
            return;
        }

        if (now < ent.Comp.StepEnds)
            return;

        // A single attempt, after which the activity ends whether or not it worked. If the crewlet
        // is still buckled, Triggered can pick Unbuckle again once it is ready.
        _buckle.TryUnbuckle(ent.Owner, ent.Owner, popup: false);
        End(ent);
    }

    private void RunBreakPull(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        // Not being pulled any more ends the activity.
        if (!TryComp<PullableComponent>(ent, out var pullable) || !pullable.BeingPulled)
        {
            End(ent);
            return;
        }

        if (ent.Comp.Step == CrewletStep.Start)
        {
            WaitFor(ent, _random.Next(ent.Comp.MinPullDelay, ent.Comp.MaxPullDelay), now);
            return;
        }

        if (now < ent.Comp.StepEnds)
            return;

        // The pull is broken only if the crewlet can act at all. The activity ends either way.
        if (_actionBlocker.CanInteract(ent, ent.Owner))
            _pulling.TryStopPull(ent, pullable, ent.Owner, false);
        End(ent);
    }

    /// <summary>Now and then wakes up, slips its cuffs or plays dead.</summary>
    private void RollWake(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (now < brain.NextWakeRoll)
            return;

        // At most one roll per WakeRollInterval. The roll is spent even if nothing happens.
        brain.NextWakeRoll = now + brain.WakeRollInterval;
        var roll = _random.NextFloat();
        // One roll is split into consecutive bands. For example, with WakeChance 0.1,
        // SlipCuffsChance 0.2 and PlayDeadChance 0.05: 0.05 wakes; 0.25 slips cuffs (0.15 after
        // subtraction); 0.32 plays dead (0.02 after two subtractions); 0.35 or more does nothing.
        if (roll < brain.WakeChance)
        {
            // While shadowing, the waking band is consumed but nothing is done.
            if (brain.Activity == CrewletActivity.Shadow)
                return;
            _sleeping.TryWaking(ent.Owner, true);
            _stun.TryStanding(ent.Owner);
            return;
        }

        roll -= brain.WakeChance;
        if (roll < brain.SlipCuffsChance)
        {
            // Only the most recently applied cuff is removed.
            if (TryComp<CuffableComponent>(ent, out var cuffable) &&
                _cuffable.TryGetLastCuff((ent.Owner, cuffable), out var cuff))
                _cuffable.Uncuff(ent, null, cuff.Value, cuffable);
            return;
        }

        roll -= brain.SlipCuffsChance;
        if (roll >= brain.PlayDeadChance)
            return;

        // Playing dead knocks the crewlet down for PlayDeadTime and shows PlayDeadEmote.
        _stun.TryKnockdown(ent.Owner, brain.PlayDeadTime, true, true, false, true);
        _chat.TryEmoteWithChat(ent, brain.PlayDeadEmote, ChatTransmitRange.GhostRangeLimit, false, null, false, false);
    }

    private void OnOwnerInteractHand(Entity<CrewletOwnerComponent> ent, ref UserInteractHandEvent args)
    {
        // Hand interactions are also checked by NoticeRival, while interactions with a held item
        // only go to Witness.
        Witness(ent, CrewletToolAction.Hand, null, args.Target);
        NoticeRival(ent, args.Target);
    }

    private void OnOwnerInteractUsing(Entity<CrewletOwnerComponent> ent,
        ref UserInteractUsingEvent args)
    {
        Witness(ent, CrewletToolAction.Use, args.Used, args.Target);
    }

    /// <summary>Records an owner activating something in the world.</summary>
    private void OnActivateInWorld(ActivateInWorldEvent args)
    {
        // Only activations by entities with an owner component are recorded.
        if (!_ownerQuery.TryComp(args.User, out var owner))
            return;

        Witness((args.User, owner), CrewletToolAction.Activate, null, args.Target);
    }

    /// <summary>
    /// Notes the tick on which an owner used the item in its hand.
    /// </summary>
    private void OnUseInHand(UseInHandEvent args)
    {
        // Only the user and the current tick are kept in _useInHand. Nothing here calls Witness
        // for it.
        if (_ownerQuery.HasComp(args.User))
            _useInHand = (args.User, _timing.CurTick);
    }

    private void OnOwnerVerb(ExecuteVerbEvent args, EntitySessionEventArgs session)
    {
        // Checks, in this order: the sender is attached to an entity, has an owner component,
        // targets something other than itself, and is Watched. The verb is then looked up among
        // the verbs the server computes for that sender and target, so only a verb available now
        // and not disabled is witnessed.
        if (session.SenderSession.AttachedEntity is not { } sender ||
            !_ownerQuery.TryComp(sender, out var owner) ||
            !TryGetEntity(args.Target, out var target) ||
            target == sender ||
            !Watched((sender, owner)) ||
            !_verbs.GetLocalVerbs(target.Value, sender, args.RequestedVerb.GetType())
                .TryGetValue(args.RequestedVerb, out var verb) ||
            verb.Disabled)
            return;

        // For a utility verb, the sender's active held item is passed as the tool; other verbs
        // pass none.
        Witness((sender, owner),
            CrewletToolAction.Verb,
            verb is UtilityVerb ? _hands.GetActiveItem(sender) : null,
            target.Value,
            verb);
    }
}
