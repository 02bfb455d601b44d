/*
 * Chooses targets for the crewlet brain and turns outside events into pending reactions.
 * PickNearest and PickPerson filter entities through IsCandidate or PersonWeight, and both put a
 * target that is out of sight on cooldown in the TargetReadyAt map, which TargetReady then reads.
 * The event handlers registered in InitializeReactions only write fields on the brain component,
 * such as Hugger, Examiner, NameCalled and the retaliation target. Later, WantsHugReaction,
 * WantsStare and WantsHello read those fields, move the person into Candidate and clear the field.
 * RunHugReaction and RunHello then advance through the Start, Approach, Act and Wait steps on each
 * call.
 */
using Content.Server.Nutrition.Components;
using Content.Omu.Shared.Crewlet;
using Content.Shared.Chat;
using Content.Shared.Damage;
using Content.Shared.Damage.Systems;
using Content.Shared.Examine;
using Content.Shared.Fluids.Components;
using Content.Shared.IdentityManagement;
using Content.Shared.Input;
using Content.Shared.Interaction;
using Content.Shared.Interaction.Events;
using Content.Shared.Inventory.Events;
using Content.Shared.Nutrition.Components;
using Content.Shared.Pointing;
using Content.Shared.Popups;
using Content.Shared.Speech;
using Content.Shared.Verbs;
using Robust.Shared.Input.Binding;
using Robust.Shared.Random;

namespace Content.Omu.Server.Crewlet;

public sealed partial class CrewletBrainSystem
{
    /// <summary>
    /// Makes up to three passes. Each pass takes the closest ready candidate on the same map within
    /// range, which defaults to VisionRadius. A winner that fails the line-of-sight check is put on
    /// cooldown, so IsCandidate skips it in the next pass as long as FailureCooldown is positive.
    /// Returns null when a pass finds nothing or when all three winners are occluded.
    /// </summary>
    private EntityUid? PickNearest(Entity<CrewletBrainComponent> ent,
        List<EntityUid> candidates,
        CrewletPick pick,
        TimeSpan now,
        float? range = null)
    {
        var xform = Transform(ent);
        var origin = _transform.GetWorldPosition(xform);

        // The nearest one out of sight is put on cooldown and the next nearest is tried instead.
        for (var attempt = 0; attempt < 3; attempt++)
        {
            EntityUid? nearest = null;
            // The search radius starts as the bound, so farther candidates are dropped. Because
            // the comparison is strict, a later candidate at exactly the same distance replaces
            // the earlier one.
            var best = range ?? ent.Comp.VisionRadius;
            foreach (var candidate in candidates)
            {
                if (!IsCandidate(ent, candidate, pick, now))
                    continue;

                var candidateXform = Transform(candidate);
                if (candidateXform.MapID != xform.MapID)
                    continue;

                var distance = (_transform.GetWorldPosition(candidateXform) - origin).Length();
                if (distance > best)
                    continue;

                nearest = candidate;
                best = distance;
            }

            if (nearest is not { } found)
                return null;

            if (InSight(ent, found))
                return found;

            Cooldown(ent, found, ent.Comp.FailureCooldown, now);
        }

        return null;
    }

    /// <summary>
    /// Weighted random draw over People. For example, with weights 1 and 3 the total is 4; a roll
    /// of 2.5 drops to 1.5 after the first person and to -1.5 after the second, so the second
    /// person is picked. Only one draw is made: an occluded pick is cooled down and null is
    /// returned, with no retry.
    /// </summary>
    private EntityUid? PickPerson(Entity<CrewletBrainComponent> ent, bool fond, TimeSpan now)
    {
        TryComp<CrewletReputationComponent>(ent, out var reputation);

        var total = 0f;
        foreach (var person in ent.Comp.People)
        {
            total += PersonWeight(ent, reputation, person, fond, now);
        }

        if (total <= 0f)
            return null;

        var roll = _random.NextFloat() * total;
        EntityUid? picked = null;
        foreach (var person in ent.Comp.People)
        {
            // The weights are computed again rather than stored. The draw relies on this second
            // pass giving the same values as the first, which holds because nothing changes
            // between the two loops. If rounding leaves the roll above zero, the last person with
            // positive weight stays picked.
            var weight = PersonWeight(ent, reputation, person, fond, now);
            if (weight <= 0f)
                continue;

            picked = person;
            roll -= weight;
            if (roll <= 0f)
                break;
        }

        if (picked is not { } chosen)
            return null;

        if (InSight(ent, chosen))
            return chosen;

        Cooldown(ent, chosen, ent.Comp.FailureCooldown, now);
        return null;
    }

    /// <summary>
    /// With no reputation component, only fond picks get a weight, and each ready, living person
    /// nearby counts as 1. With reputation, fond picks skip anyone at or below WaryThreshold. For
    /// example, opinion 50 with FriendlyThreshold 25 gives 1 + 50/25 = 3. Unfond picks take only
    /// people at or below WaryThreshold and do not check TargetReady. For example, Wary -20 and
    /// opinion -60 give 1 + 40/20 = 3.
    /// </summary>
    private float PersonWeight(Entity<CrewletBrainComponent> ent,
        CrewletReputationComponent? reputation,
        EntityUid person,
        bool fond,
        TimeSpan now)
    {
        if (!AliveNearby(ent, person))
            return 0f;

        if (reputation == null)
            return fond && TargetReady(ent.Comp, person, now) ? 1f : 0f;

        var opinion = _reputation.GetOpinion((ent.Owner, reputation), person);
        if (fond)
        {
            if (!TargetReady(ent.Comp, person, now) || opinion <= reputation.WaryThreshold)
                return 0f;

            return 1f + MathF.Max(opinion, 0f) / MathF.Max(reputation.FriendlyThreshold, 1f);
        }

        if (opinion > reputation.WaryThreshold)
            return 0f;

        return 1f + (reputation.WaryThreshold - opinion) / MathF.Max(MathF.Abs(reputation.WaryThreshold), 1f);
    }

    /// <summary>
    /// The shared checks reject deleted, cooling-down or contained entities before the per-kind
    /// rule runs. Any pick kind without its own case is accepted.
    /// </summary>
    private bool IsCandidate(Entity<CrewletBrainComponent> ent, EntityUid uid, CrewletPick pick, TimeSpan now)
    {
        if (TerminatingOrDeleted(uid) ||
            !TargetReady(ent.Comp, uid, now) ||
            _container.IsEntityInContainer(uid))
            return false;

        return pick switch
        {
            CrewletPick.Sleeper => _sleepingQuery.HasComp(uid) && _mobState.IsAlive(uid),
            CrewletPick.Animal => _mobState.IsAlive(uid),
            CrewletPick.Loot => !_whitelist.IsWhitelistPass(ent.Comp.LootBlacklist, uid),
            CrewletPick.Seat => !_whitelist.IsWhitelistPass(ent.Comp.SeatBlacklist, uid),
            CrewletPick.Horn => IsHorn(ent.Comp, uid),
            CrewletPick.Puddle => CanMop(uid),
            CrewletPick.Food => CanEat(ent, uid),
            CrewletPick.Anomaly => _merge.CanMerge(uid),
            CrewletPick.Playmate => uid != ent.Owner &&
                                    _mobState.IsAlive(uid) &&
                                    TryComp<CrewletBrainComponent>(uid, out var other) &&
                                    IdleTier(other),
            _ => true,
        };
    }

    private bool IsHorn(CrewletBrainComponent brain, EntityUid uid)
    {
        return _hornQuery.HasComp(uid) && !_whitelist.IsWhitelistPass(brain.HornBlacklist, uid);
    }

    /// <summary>
    /// Accepts only puddles whose solution CanFullyEvaporate rejects. A missing puddle component or
    /// solution gives false.
    /// </summary>
    private bool CanMop(EntityUid uid)
    {
        return _puddleQuery.TryComp(uid, out var puddle) &&
               _solutions.TryGetSolution(uid, puddle.SolutionName, out _, out var solution) &&
               !_puddle.CanFullyEvaporate(solution);
    }

    /// <summary>
    /// Mobs are never food. The hunger branch takes anything with positive nutrition that is not
    /// bad food. The thirst branch needs hydration above 1 and no bad-drink marker. Both branches
    /// also require CanConsume.
    /// </summary>
    private bool CanEat(Entity<CrewletBrainComponent> ent, EntityUid food)
    {
        if (_mobStateQuery.HasComp(food) || !_ingestion.CanConsume(ent, food))
            return false;

        if (IsHungry(ent) &&
            !HasComp<BadFoodComponent>(food) &&
            _ingestion.TotalNutrition(food, ent) > 0f)
            return true;

        return IsThirsty(ent) &&
               !HasComp<BadDrinkComponent>(food) &&
               _ingestion.TotalHydration(food, ent) > 1f;
    }

    private bool IsHungry(Entity<CrewletBrainComponent> ent)
    {
        // A missing hunger or thirst component means the crewlet is not hungry or thirsty. The
        // check passes when the current threshold is at or below the configured one.
        return TryComp<HungerComponent>(ent, out var hunger) &&
               hunger.CurrentThreshold <= ent.Comp.HungerThreshold;
    }

    private bool IsThirsty(Entity<CrewletBrainComponent> ent)
    {
        return TryComp<ThirstComponent>(ent, out var thirst) &&
               thirst.CurrentThirstThreshold <= ent.Comp.ThirstThreshold;
    }

    /// <summary>
    /// Used by PersonWeight, so a person who is dead, contained or beyond VisionRadius gets weight
    /// 0.
    /// </summary>
    private bool AliveNearby(Entity<CrewletBrainComponent> ent, EntityUid uid)
    {
        return !TerminatingOrDeleted(uid) &&
               _mobState.IsAlive(uid) &&
               !_container.IsEntityInContainer(uid) &&
               DistanceTo(ent, uid) <= ent.Comp.VisionRadius;
    }

    private bool InSight(Entity<CrewletBrainComponent> ent, EntityUid target)
    {
        // The extra half unit lets a target chosen at exactly VisionRadius still pass this
        // range-limited occlusion test.
        return _examine.InRangeUnOccluded(ent, target, ent.Comp.VisionRadius + 0.5f, null, true);
    }

    private bool TargetReady(CrewletBrainComponent brain, EntityUid target, TimeSpan now)
    {
        // A target with no entry is ready. Cooldown only overwrites entries, so an expired one
        // simply stops blocking.
        return !brain.TargetReadyAt.TryGetValue(target, out var readyAt) || now >= readyAt;
    }

    private void Cooldown(Entity<CrewletBrainComponent> ent, EntityUid target, TimeSpan duration, TimeSpan now)
    {
        ent.Comp.TargetReadyAt[target] = now + duration;
    }

    /// <summary>
    /// OnHugged runs after CrewletReputationSystem, so the opinion it reads already counts the hug.
    /// The verb handler runs before VerbSystem, and the alt-activate binding runs before
    /// SharedInteractionSystem, so owner input is seen first.
    /// </summary>
    private void InitializeReactions()
    {
        SubscribeLocalEvent<CrewletBrainComponent, CrewletOpinionChangedEvent>(OnOpinionChanged);
        SubscribeLocalEvent<CrewletBrainComponent, InteractionSuccessEvent>(OnHugged,
            after: new[] { typeof(CrewletReputationSystem) });
        SubscribeLocalEvent<CrewletBrainComponent, ExaminedEvent>(OnExamined);
        SubscribeLocalEvent<CrewletBrainComponent, AfterGotPointedAtEvent>(OnPointedAt);
        SubscribeLocalEvent<CrewletBrainComponent, ListenEvent>(OnListen);
        SubscribeLocalEvent<CrewletOwnerComponent, EmoteEvent>(OnOwnerEmote);
        SubscribeLocalEvent<CrewletOwnerComponent, UserInteractHandEvent>(OnOwnerInteractHand);
        SubscribeLocalEvent<CrewletOwnerComponent, UserInteractUsingEvent>(OnOwnerInteractUsing);
        SubscribeLocalEvent<CrewletOwnerComponent, ContactInteractionEvent>(OnOwnerContact);
        SubscribeLocalEvent<ActivateInWorldEvent>(OnActivateInWorld);
        SubscribeLocalEvent<UseInHandEvent>(OnUseInHand);
        SubscribeLocalEvent<BoundUserInterfaceMessageAttempt>(OnOwnerPress);
        SubscribeLocalEvent<CrewletOwnerComponent, DamageChangedEvent>(OnOwnerDamaged);
        SubscribeLocalEvent<CrewletOwnerComponent, DidUnequipEvent>(OnOwnerUnequipped);
        SubscribeLocalEvent<CrewletBrainComponent, CrewletPickpocketDoAfterEvent>(OnPickpocketDoAfter);
        SubscribeNetworkEvent<ExecuteVerbEvent>(OnOwnerVerb,
            before: new[] { typeof(Content.Server.Verbs.VerbSystem) });

        CommandBinds.Builder
            .BindBefore(ContentKeyFunctions.AltActivateItemInWorld,
                new PointerInputCmdHandler(OnOwnerAltUse, true, false), typeof(SharedInteractionSystem))
            .Register<CrewletBrainSystem>();
    }

    private void OnOpinionChanged(Entity<CrewletBrainComponent> ent, ref CrewletOpinionChangedEvent args)
    {
        // Only hurt and shove changes matter here. Other opinion changes are ignored.
        if (!ent.Comp.Active || args.Reason != CrewletOpinionReason.Hurt && args.Reason != CrewletOpinionReason.Shoved)
            return;

        // When the crewlet's own owner hurts it, the training is always dropped. A fight follows
        // only if the opinion fell to WaryThreshold or below; without a reputation component, the
        // owner is always fought.
        if (_crewletQuery.TryComp(ent, out var crewlet) && crewlet.CrewletOwner == args.Person)
        {
            Untrain(ent);
            if (TryComp<CrewletReputationComponent>(ent, out var reputation) &&
                args.Opinion > reputation.WaryThreshold)
                return;
        }

        var now = _timing.CurTime;
        if (!FightCrewlet(ent, args.Person, now))
            return;

        // Retaliation is recorded only when FightCrewlet accepts the fight, and it lasts
        // RetaliationTime from now.
        ent.Comp.RetaliationTarget = args.Person;
        ent.Comp.RetaliateUntil = now + ent.Comp.RetaliationTime;
    }

    private void OnHugged(Entity<CrewletBrainComponent> ent,
        ref InteractionSuccessEvent args)
    {
        if (!ent.Comp.Active || args.User == ent.Owner)
            return;

        // A tag is met with a hug in reaction to it, whatever the opinions say.
        if (TryComp(args.User, out CrewletBrainComponent? tagger) &&
            tagger is { Activity: CrewletActivity.Tag } &&
            tagger.Target == ent.Owner)
        {
            // The tag state is copied only while the tagger has exchanges left. Either way, the
            // normal hug response is skipped.
            if (tagger.Count < tagger.TagExchanges)
            {
                ent.Comp.Tagger = args.User;
                ent.Comp.TagCount = tagger.Count;
            }
            return;
        }
        // The response is chosen top-down: at or below WaryThreshold it is Shove; below
        // HugBackOpinion it is Pause; otherwise a HugBackChance roll decides between HugBack and
        // Pause. Without a reputation component, the Shove case cannot happen.
        var opinion = _reputation.GetOpinion(ent.Owner, args.User);
        if (TryComp<CrewletReputationComponent>(ent, out var reputation) &&
            opinion <= reputation.WaryThreshold)
            ent.Comp.HugResponse = CrewletHugResponse.Shove;
        else if (opinion < ent.Comp.HugBackOpinion)
            ent.Comp.HugResponse = CrewletHugResponse.Pause;
        else if (_random.Prob(ent.Comp.HugBackChance))
            ent.Comp.HugResponse = CrewletHugResponse.HugBack;
        else
            ent.Comp.HugResponse = CrewletHugResponse.Pause;

        ent.Comp.Hugger = args.User;
        ent.Comp.HugReactionUntil = _timing.CurTime + ent.Comp.HugMemory;
    }

    private void OnPointedAt(Entity<CrewletBrainComponent> ent,
        ref AfterGotPointedAtEvent args)
    {
        if (!ent.Comp.Active || args.Pointer == ent.Owner ||
            _ghostQuery.HasComp(args.Pointer) ||
            !_random.Prob(ent.Comp.PointBackChance))
            return;

        Point(ent, args.Pointer);
    }

    private void OnExamined(Entity<CrewletBrainComponent> ent,
        ref ExaminedEvent args)
    {
        var examiner = args.Examiner;
        if (!ent.Comp.Active || examiner == ent.Owner ||
            _ghostQuery.HasComp(examiner) ||
            _crewletQuery.HasComp(examiner))
            return;

        // The popup is shown only to the examiner. Ghosts and other crewlets do not trigger it or
        // a stare.
        _popup.PopupEntity(Loc.GetString(ent.Comp.LookingText), ent.Owner, examiner, PopupType.Medium);

        ent.Comp.Examiner = examiner;
        ent.Comp.StareReactionUntil = _timing.CurTime + ent.Comp.StareMemory;
    }

    private void OnListen(Entity<CrewletBrainComponent> ent, ref ListenEvent args)
    {
        if (!ent.Comp.Active || args.Source == ent.Owner)
            return;

        var now = _timing.CurTime;

        // What the owner says to anyone counts, spoken at it or not.
        if (args.Source == ent.Comp.KnownOwner)
        {
            NoticeCome(ent, args.Message, now);
            NoticeFetch(ent, args.Message, now);
            NoticeStay(ent, args.Message, now);
            Overhear(ent, args.Message, now);
        }

        if (now < ent.Comp.NextNameResponse || _crewletQuery.HasComp(args.Source) ||
            _ghostQuery.HasComp(args.Source) || !CalledByName(ent, args.Message))
            return;

        // The cooldown starts only on a real name match, so unrelated speech does not push it
        // back.
        ent.Comp.NextNameResponse = now + ent.Comp.NameCooldown;
        ent.Comp.NameCalled = true;
    }

    private bool CalledByName(Entity<CrewletBrainComponent> ent, string message)
    {
        // A set NamePhrase replaces both fallback names entirely.
        if (ent.Comp.NamePhrase is { } phrase)
            return ContainsWord(message, phrase);

        // An owner who never named the thing still gets an answer, to either of the two names it
        // can present as.
        return ContainsWord(message, Name(ent)) ||
               _crewletQuery.TryComp(ent, out var crewlet) &&
               ContainsWord(message, crewlet.CallName);
    }

    /// Whether the word sits in the message as its own word rather than inside another one.
    private static bool ContainsWord(string message, string word)
    {
        if (word.Length == 0)
            return false;

        // The search is case-insensitive, and each retry starts one character after the last hit.
        // For example, the word "bo" in "Bob, bo!" matches at 0 but is rejected because 'b'
        // follows it. The next hit, at 5, has a space before it and '!' after it, so the method
        // returns true.
        for (var index = message.IndexOf(word, StringComparison.OrdinalIgnoreCase);
             index >= 0;
             index = message.IndexOf(word, index + 1, StringComparison.OrdinalIgnoreCase))
        {
            var end = index + word.Length;
            if ((index == 0 || !char.IsLetterOrDigit(message[index - 1])) &&
                (end == message.Length || !char.IsLetterOrDigit(message[end])))
                return true;
        }

        return false;
    }

    private bool WantsHugReaction(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.Hugger is not { } hugger)
            return false;

        // An expired or absent hugger is forgotten. If the activity is merely not ready yet,
        // Hugger is kept and tried again on later calls until HugReactionUntil.
        if (now >= brain.HugReactionUntil || !Present(hugger))
        {
            brain.Hugger = null;
            return false;
        }

        if (!IsReady(brain, CrewletActivity.HugReaction, now))
            return false;

        brain.Candidate = hugger;
        brain.Hugger = null;
        return true;
    }

    private bool WantsStare(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.Examiner is not { } examiner)
            return false;

        // Works like WantsHugReaction, using the examiner and StareReactionUntil.
        if (now >= brain.StareReactionUntil || !Present(examiner))
        {
            brain.Examiner = null;
            return false;
        }

        if (!IsReady(brain, CrewletActivity.Stare, now))
            return false;

        brain.Candidate = examiner;
        brain.Examiner = null;
        return true;
    }

    private void RunHugReaction(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        switch (brain.Step)
        {
            case CrewletStep.Start:
                // A Pause response, or a target that is gone, just rests for HugRest. Shove and
                // HugBack responses walk to melee range first.
                if (brain.HugResponse != CrewletHugResponse.Pause &&
                    brain.Target is { } near && Present(near))
                {
                    Approach(ent, near, brain.MeleeRange, now);
                    return;
                }
                WaitFor(ent, brain.HugRest, now);
                break;

            case CrewletStep.Approach:
                var move = Move(ent, now);
                if (move == CrewletMove.Moving)
                    return;
                // On arrival, HugBack interacts once and rests. Shove moves to Act with a
                // StrikeTimeout deadline and tries the shove at once. A failed or blocked move
                // ends in a rest.
                if (move == CrewletMove.Arrived && brain.Target is { } person && Present(person))
                {
                    if (brain.HugResponse == CrewletHugResponse.HugBack)
                    {
                        Interact(ent, person);
                        WaitFor(ent, brain.HugRest, now);
                        break;
                    }

                    brain.Step = CrewletStep.Act;
                    brain.StepEnds = now + brain.StrikeTimeout;
                    ShoveHugger(ent, now);
                    break;
                }
                WaitFor(ent, brain.HugRest, now);
                break;

            case CrewletStep.Act:
                ShoveHugger(ent, now);
                break;

            case CrewletStep.Wait:
                if (now >= brain.StepEnds)
                    End(ent);
                break;
        }
    }

    /// <summary>
    /// When Strike fails, this returns without resting, so the Act step tries again on each call
    /// until StepEnds. After that, or once the target leaves or is out of range, it falls through
    /// to rest. A successful strike is followed by a complaint, then the rest.
    /// </summary>
    private void ShoveHugger(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.Target is { } person &&
            Present(person) &&
            now < brain.StepEnds &&
            DistanceTo(ent, person) <= brain.InteractRange)
        {
            if (!Strike(ent, person, true))
                return;
            Complain(ent, person, now);
        }
        WaitFor(ent, brain.HugRest, now);
    }

    private bool WantsHello(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        // The candidate is cleared once the activity is ready, even if the checks below then
        // reject it, so one sighting gives one chance.
        if (brain.HelloCandidate is not { } candidate ||
            !IsReady(brain, CrewletActivity.Hello, now))
            return false;

        brain.HelloCandidate = null;
        if (!Present(candidate) || !_mobState.IsAlive(candidate) ||
            DistanceTo(ent, candidate) > brain.HelloRange ||
            !InSight(ent, candidate) || !_actionBlocker.CanSpeak(ent))
            return false;

        brain.Candidate = candidate;
        return true;
    }

    private void RunHello(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.Target is not { } person || !Present(person))
        {
            End(ent);
            return;
        }

        // The cooldown is set at the start. Crewlets share the single CrewletHelloReadyAt and are
        // also pointed at, while anyone else gets a per-person entry in HelloReadyAt.
        if (brain.Step == CrewletStep.Start)
        {
            if (_crewletQuery.HasComp(person))
            {
                brain.CrewletHelloReadyAt = now + brain.CrewletHelloCooldown;
                Point(ent, person);
            }
            else
            {
                brain.HelloReadyAt[person] = now + brain.HelloCooldown;
            }

            var lines = _proto.Index(brain.HelloLines).Values;
            var name = CrewletSystem.GetShortName(Identity.Name(person, EntityManager, ent));
            // The greeting is a random entry from the HelloLines prototype, filled with the short
            // identity name as seen by this crewlet. It is stored in PendingLine while the typing
            // indicator runs for TypingTime.
            brain.PendingLine = Loc.GetString(lines[_random.Next(lines.Count)], ("name", name));
            StartTyping(ent, now + brain.TypingTime);
            WaitFor(ent, brain.TypingTime, now);
        }
        else if (now >= brain.StepEnds)
        {
            End(ent);
            return;
        }

        // Facing the person is repeated on each call during the wait, so the crewlet keeps turning
        // toward them while they move.
        _rotate.TryFaceCoordinates(ent, _transform.GetWorldPosition(person));
    }
}
