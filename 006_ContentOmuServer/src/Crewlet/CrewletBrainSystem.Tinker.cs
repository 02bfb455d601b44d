/*
 * Drives a crewlet's spoken reactions, a tag game between two crewlets and the tinker activity. In
 * tinker, the crewlet fetches or forms a tool and uses it at a spot. Overheard phrases are stored
 * and may be bound to the latest tally. Complaints pick an ordinary line, an emote or a rarer
 * typed line, and often point at the person. RunTag and RunTinker are step machines over
 * brain.Step, advanced once per call with the current time. Failures go through Improvise and
 * Retry, which keep the activity alive across End up to HabitRetries times. The _earshot,
 * _toolChoices and _scan collections are shared scratch space and are emptied after each use.
 */
using System.Linq;
using System.Numerics;
using Content.Omu.Shared.Crewlet;
using Content.Server.Chat.Systems;
using Content.Server.Pointing.Components;
using Content.Shared.ActionBlocker;
using Content.Shared.Chat;
using Content.Shared.Chemistry.EntitySystems;
using Content.Shared.Dataset;
using Content.Shared.DoAfter;
using Content.Shared.Hands.Components;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.IdentityManagement;
using Content.Shared.Interaction;
using Content.Shared.Interaction.Components;
using Content.Shared.Item.ItemToggle;
using Content.Shared.Mobs.Systems;
using Content.Shared.Pointing;
using Content.Shared.Popups;
using Robust.Shared.Audio.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;

namespace Content.Omu.Server.Crewlet;

public sealed partial class CrewletBrainSystem
{
    private void Overhear(Entity<CrewletBrainComponent> ent, string message, TimeSpan now)
    {
        var brain = ent.Comp;
        var phrase = message.Trim();
        // Empty phrases, phrases longer than MaxPhraseLength and any phrase containing a tilde are
        // dropped without touching state.
        if (phrase.Length == 0 || phrase.Length > brain.MaxPhraseLength || phrase.Contains('~'))
            return;

        // The phrase is stored as the owner's latest line even when no tally is recent enough to
        // bind it.
        brain.OwnerLine = phrase;
        brain.OwnerLineAt = now;

        // Binding needs a tally seen within PhraseWindow. For example, a tally seen at 10s with a
        // 5s window binds a phrase heard at 14s but not one heard at 16s.
        if (brain.LastTally is not { } tally || now - tally.Seen > brain.PhraseWindow)
            return;

        Bind(brain, tally.Key, phrase);
    }

    private void SayCreepyLine(Entity<CrewletBrainComponent> ent)
    {
        if (ent.Comp.CreepyLineChance <= 0f)
            return;

        var lines = _proto.Index(ent.Comp.CreepyLines).Values;
        // The float in [0,1) is divided by the chance and floored, so each line gets a band of
        // width CreepyLineChance. With chance 0.1 and four lines, 0.25 gives index 2, while
        // anything from 0.4 up gives an index of 4 or more and nothing is said.
        var choice = (int) (_random.NextFloat() / ent.Comp.CreepyLineChance);
        if (choice < lines.Count)
            Say(ent, Loc.GetString(lines[choice]));
    }

    private void Complain(Entity<CrewletBrainComponent> ent, EntityUid person, TimeSpan now)
    {
        var brain = ent.Comp;
        // Nothing happens during the cooldown, for a crewlet without a reputation component, or
        // for a person who is not disliked.
        if (now < brain.NextDislikeLine || !TryComp(ent, out CrewletReputationComponent? reputation)
            || !Disliked(ent, reputation, person))
            return;

        // The cooldown is consumed before the rare attempt, so a rare line also resets the
        // ordinary complaint timer.
        brain.NextDislikeLine = now + brain.DislikeLineCooldown;
        if (TryDislikeRare(ent, person, now))
            return;

        var lines = _proto.Index(brain.DislikeLines).Values;
        // One slot past the end of the list stands for an emote. With three lines, each line and
        // the emote have a one in four chance.
        var choice = _random.Next(lines.Count + 1);
        if (choice == lines.Count)
        {
            _chat.TryEmoteWithChat(ent, brain.DislikeEmote, forceEmote: true);
            return;
        }

        // Uses the name the crewlet itself perceives through identity, shortened.
        var name = CrewletSystem.GetShortName(Identity.Name(person, EntityManager, ent));
        Point(ent, person);
        Say(ent, Loc.GetString(lines[choice], ("name", name)));
    }

    private bool TryDislikeRare(Entity<CrewletBrainComponent> ent, EntityUid person, TimeSpan now)
    {
        var brain = ent.Comp;
        // A swing already written out is waiting to be said; picking again now would throw
        // unspoken text away.
        if (now < brain.NextDislikeRare || brain.PendingLine != null || !_actionBlocker.CanSpeak(ent)
            || !_random.Prob(AloneWith(ent, person) ? brain.AloneDislikeRareChance : brain.DislikeRareChance))
            return false;

        // The rare cooldown starts only when a rare line is actually chosen.
        brain.NextDislikeRare = now + brain.DislikeRareCooldown;
        var lines = _proto.Index(brain.DislikeRareLines).Values;
        var line = _random.Pick(lines);
        var name = CrewletSystem.GetShortName(Identity.Name(person, EntityManager, ent));
        // The formatted line is stored in PendingLine rather than spoken. Returning true makes
        // Complain skip its ordinary line.
        brain.PendingLine = Loc.GetString(line, ("name", name));

        Point(ent, person);
        StartTyping(ent, now + brain.DislikeRareTypingTime);
        return true;
    }

    /// <summary>
    /// Nobody alive close enough to hear you but the person you hate.
    /// </summary>
    private bool AloneWith(Entity<CrewletBrainComponent> ent, EntityUid person)
    {
        // Cleared before the lookup as well as after, because the set is shared scratch space.
        _earshot.Clear();
        _lookup.GetEntitiesInRange(Transform(ent).Coordinates, ent.Comp.EarshotRange, _earshot,
            LookupFlags.Uncontained);

        var alone = true;
        foreach (var candidate in _earshot)
        {
            // The disliked person, other crewlets and anything not alive are skipped. The first
            // remaining entity ends the scan, and an empty range counts as alone.
            if (candidate.Owner == person || _crewletQuery.HasComp(candidate) || !_mobState.IsAlive(candidate))
                continue;

            alone = false;
            break;
        }

        _earshot.Clear();
        return alone;
    }

    private void Say(Entity<CrewletBrainComponent> ent, string line)
    {
        // If the crewlet cannot speak, the line is dropped without notice.
        if (_actionBlocker.CanSpeak(ent))
            _chat.TrySendInGameICMessage(ent, line, InGameICChatType.Speak, false);
    }

    private void Point(Entity<CrewletBrainComponent> ent, EntityUid target)
    {
        // Pointing needs both the ability to point and sight of the target. Otherwise the crewlet
        // neither turns nor spawns an arrow.
        if (!_pointing.CanPoint(ent) || !InSight(ent, target))
            return;

        _rotate.TryFaceCoordinates(ent, _transform.GetWorldPosition(target));
        var arrow = Spawn(ent.Comp.PointingArrow, Transform(target).Coordinates);
        if (TryComp(arrow, out PointingArrowComponent? pointing))
        {
            // The crewlet's map position is converted into the arrow's own coordinates, giving the
            // arrow a start point at the crewlet while it sits at the target.
            pointing.StartPosition = _transform.ToCoordinates((arrow, Transform(arrow)), _transform.GetMapCoordinates(ent)).Position;
            pointing.EndTime = _timing.CurTime + ent.Comp.PointDuration;
            // Marks the arrow component dirty so the new start position and end time reach
            // clients.
            Dirty(arrow, pointing);
        }

        _popup.PopupEntity(Loc.GetString("pointing-system-point-at-other-others",
                ("otherName", Identity.Entity(ent, EntityManager)),
                ("other", Identity.Entity(target, EntityManager))),
            ent,
            PopupType.Small);
    }

    /// <summary>Whether this one is the crewlet's running partner, and the run still stands.</summary>
    private bool WantsTagged(Entity<CrewletBrainComponent> ent)
    {
        if (ent.Comp.Tagger is not { } tagger)
            return false;

        if (Playing(tagger, ent))
            return true;

        // A tagger that is no longer playing with this crewlet is forgotten, so a stale invitation
        // does not keep pulling it back into the game.
        ent.Comp.Tagger = null;
        return false;
    }

    private void RunTag(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        // Being tagged switches the target to the tagger, seeds Count with TagCount and stops
        // movement. The crewlet then stands in Act until the head start ends before chasing back.
        if (brain.Tagger is { } tagger)
        {
            brain.Tagger = null;
            brain.Target = tagger;
            brain.Count = brain.TagCount;
            StopMoving(ent);
            brain.Step = CrewletStep.Act;
            brain.StepEnds = now + brain.TagHeadStart;
        }
        else if (brain.Step == CrewletStep.Start)
        {
            // With no playmate available, the game ends immediately without a cooldown.
            if (PickNearest(ent, brain.Crewlets, CrewletPick.Playmate, now) is not { } crewlet)
            {
                End(ent);
                return;
            }

            brain.Target = crewlet;
            Approach(ent, crewlet, brain.MeleeRange, now);
        }

        // Checked on every call, including the one that just chose a partner, so a partner that
        // never reciprocates ends the game with a cooldown.
        if (brain.Target is not { } partner || !StillPlaying(ent, partner))
        {
            StopPlaying(ent, now);
            return;
        }

        switch (brain.Step)
        {
            case CrewletStep.Act:
                if (now >= brain.StepEnds)
                    Approach(ent, partner, brain.MeleeRange, now);
                break;
            case CrewletStep.Approach:
                switch (Move(ent, now))
                {
                    case CrewletMove.Moving:
                        break;
                    case CrewletMove.Arrived:
                        // Each arrival is one exchange. Count reaching TagExchanges ends the game
                        // after this final tag.
                        brain.Count++;
                        Interact(ent, partner);
                        if (brain.Count >= brain.TagExchanges)
                        {
                            StopPlaying(ent, now);
                            return;
                        }

                        // After tagging, the crewlet runs to a spot within TagRunRange of itself,
                        // or just waits if no spot is found.
                        if (PickSpot(ent, ent.Owner, brain.TagRunRange) is { } next)
                        {
                            SetCourse(ent, next, brain.WanderRange, brain.MoveTimeout, now, CrewletStep.Escort);
                        }
                        else
                        {
                            WaitFor(ent, brain.TagWait, now);
                        }
                        break;
                    // Any move result other than moving or arrived ends the game.
                    default:
                        StopPlaying(ent, now);
                        return;
                }
                break;
            case CrewletStep.Escort:
                if (Move(ent, now) != CrewletMove.Moving)
                    WaitFor(ent, brain.TagWait, now);
                break;
            case CrewletStep.Wait:
                if (now >= brain.StepEnds)
                    StopPlaying(ent, now);
                break;
        }
    }

    private bool StillPlaying(Entity<CrewletBrainComponent> ent, EntityUid partner)
    {
        // The partner must be alive nearby and must itself be a crewlet.
        if (!AliveNearby(ent, partner) || !TryComp(partner, out CrewletBrainComponent? brain))
            return false;

        if (!Playing(partner, ent))
        {
            // A partner not yet targeting this crewlet is accepted only while it is in an idle
            // tier. It must also already hold this crewlet as its tagger, or no exchange has
            // happened yet. After the first tag, the partner has to be playing back.
            return IdleTier(brain) && (brain.Tagger == ent.Owner || ent.Comp.Count == 0);
        }

        return true;
    }

    private void StopPlaying(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        // The partner cooldown is taken from Target before End runs.
        if (ent.Comp.Target is { } partner)
            Cooldown(ent, partner, ent.Comp.TagCooldown, now);

        End(ent);
    }

    /// <summary>Whether <paramref name="crewlet"/> is running a game with <paramref name="partner"/> right now.</summary>
    private bool Playing(EntityUid crewlet, EntityUid partner)
    {
        return TryComp(crewlet, out CrewletBrainComponent? brain)
            && brain.Active
            && brain.Activity == CrewletActivity.Tag
            && brain.Target == partner;
    }

    private static bool IdleTier(CrewletBrainComponent brain)
    {
        // Relies on the enum order: any activity at or after Tool counts, except Tag itself.
        return brain.Active && brain.Activity >= CrewletActivity.Tool && brain.Activity != CrewletActivity.Tag;
    }

    private void RunTinker(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        switch (brain.Step)
        {
            case CrewletStep.Start:
                // A crewlet already holding something ends tinkering rather than trying to pick up
                // a second item.
                if (HeldItem(ent) != null)
                {
                    End(ent);
                    return;
                }

                if (PickToolUse(ent, now) is { } first)
                {
                    BeginToolUse(ent, first, now);
                    return;
                }

                Fail(ent, now);
                break;
            case CrewletStep.Approach:
                if (Handless(brain))
                {
                    // Actions that need no held item skip walking. Act then relies on Reach to
                    // decide whether the target is close enough.
                    goto case CrewletStep.Act;
                }

                switch (Move(ent, now))
                {
                    case CrewletMove.Moving:
                        break;
                    case CrewletMove.Arrived:
                        brain.Step = CrewletStep.Act;
                        break;
                    default:
                        Improvise(ent, now);
                        break;
                }
                break;
            case CrewletStep.Act:
                if (!Reach(ent, now, out var reached))
                    return;

                if (Handless(brain))
                {
                    Perform(ent, null, now);
                    break;
                }

                Interact(ent, reached);
                // If the interaction did not put the target in hand, the target is refused and an
                // alternative is tried.
                if (!_hands.IsHolding(ent.Owner, reached))
                {
                    Improvise(ent, now);
                    break;
                }

                // Floor actions only need to get within wander range of the spot, while other
                // actions need melee range.
                var radius = brain.ToolAction == CrewletToolAction.Floor ? brain.WanderRange : brain.MeleeRange;
                SetCourse(ent, brain.ToolSpot, radius, brain.MoveTimeout, now, CrewletStep.Escort);
                break;
            case CrewletStep.Escort:
                // Stops if the carried item left the hand or if a set tool target has vanished.
                if (brain.Target is not { } held || !_hands.IsHolding(ent.Owner, held)
                    || brain.ToolTarget is { } target && !Present(target))
                {
                    Improvise(ent, now);
                    break;
                }

                switch (Move(ent, now))
                {
                    case CrewletMove.Moving:
                        break;
                    case CrewletMove.Arrived:
                        Perform(ent, held, now);
                        break;
                    // A failed move is retried without Improvise, so the held item gets no
                    // cooldown and no tool is formed.
                    default:
                        Retry(ent);
                        break;
                }
                break;
            case CrewletStep.Wait:
                // After StepEnds, a still-running do-after can hold the wait for up to
                // HabitWatchTime longer.
                if (now < brain.StepEnds
                    || HasComp<ActiveDoAfterComponent>(ent) && now < brain.StepEnds + brain.HabitWatchTime)
                    break;

                if (!Continue(ent, now))
                    End(ent);
                break;
        }
    }

    private void BeginToolUse(Entity<CrewletBrainComponent> ent, EntityUid first, TimeSpan now)
    {
        var brain = ent.Comp;
        // When the first pick is the tool target itself and the habit can form a tool, a tool is
        // formed in hand instead of walking anywhere.
        if (first == brain.ToolTarget && TryToolHabit(brain, out var habit) && habit.Form is { } shape)
        {
            FormTool(ent, shape, habit.ToolState, now);
            return;
        }

        brain.Target = first;
        Approach(ent, first, ApproachRange(brain), now);
    }

    private bool WantsReflex(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        // Requires a prior scan, empty hands, readiness for Reflex and at least one reflexive
        // habit before doing any work.
        if (!brain.Scanned || HeldItem(ent) != null || !IsReady(brain, CrewletActivity.Reflex, now)
            || !brain.Habits.Exists(Reflexive))
            return false;

        Scan(ent);
        var weight = 0f;
        foreach (var habit in brain.Habits)
        {
            if (Reflexive(habit))
                weight += AddHabitChoice(ent, habit, HabitWeight(brain, habit), false, now);
        }

        // Only the summed weight matters here, so the scratch choices and scan results are
        // discarded.
        _toolChoices.Clear();
        _scan.Clear();
        return weight > 0f;
    }

    private static bool Reflexive(CrewletHabit habit)
    {
        // Needs the Station fact set and not marked as varied. A habit with Station in both Facts
        // and Varied is not reflexive.
        return habit.Learned && (habit.Facts & ~habit.Varied & CrewletHabitFacts.Station) != 0;
    }

    private static bool TryToolHabit(CrewletBrainComponent brain, out CrewletHabit habit)
    {
        // A mixup whose key matches the current tool habit takes precedence over the stored habit.
        if (brain.Mixup is { } mixup && mixup.Key == brain.ToolHabit)
        {
            habit = mixup;
            return true;
        }

        var index = brain.ToolHabit is { } key ? IndexOf(brain.Habits, key) : -1;
        // On a miss the out value is a default placeholder, so callers read habit only when true
        // is returned.
        habit = index < 0 ? default! : brain.Habits[index];
        return index >= 0;
    }

    private bool CanForm(CrewletBrainComponent brain, EntProtoId shape)
    {
        if (!_proto.TryIndex(shape, out var prototype))
            return false;

        // Any component type listed in FormBlacklist rules the shape out.
        foreach (var blocked in brain.FormBlacklist.Keys)
        {
            if (prototype.Components.ContainsKey(blocked))
                return false;
        }

        return true;
    }

    private void FormTool(Entity<CrewletBrainComponent> ent, EntProtoId shape, CrewletToolState state, TimeSpan now)
    {
        var brain = ent.Comp;
        var tool = Spawn(shape, Transform(ent).Coordinates);
        // The formed tool is made unremovable from the hand.
        AddComp<UnremoveableComponent>(tool);

        if (!_hands.TryPickup(ent, tool, checkActionBlocker: false))
        {
            // If pickup fails, the spawned tool is deleted so nothing is left lying around, and
            // the activity ends.
            Del(tool);
            End(ent);
            return;
        }

        ApplyToolState(ent, tool, state);
        // Setting both FormedTool and Target lets Escort's holding check pass. It also stops
        // Improvise from putting the formed tool on cooldown.
        brain.FormedTool = tool;
        brain.Target = tool;

        _chat.TrySendInGameICMessage(ent, Loc.GetString(brain.FormToolText, ("tool", tool)), InGameICChatType.Emote, false);
        _audio.PlayPvs(brain.FormToolSound, ent);
        SetCourse(ent, brain.ToolSpot, brain.MeleeRange, brain.MoveTimeout, now, CrewletStep.Escort);
    }

    private void ApplyToolState(EntityUid user, EntityUid tool, CrewletToolState state)
    {
        if (state.Active)
            _itemToggle.TryActivate(tool, user, predicted: false);

        if (state.Reagents is not { } reagents)
            return;

        foreach (var need in reagents)
        {
            // Solutions the tool lacks are skipped silently.
            if (_solutions.TryGetSolution(tool, need.Solution, out var solution, out _))
                _solutions.TryAddReagent(solution.Value, need.Reagent, need.Quantity);
        }
    }

    private bool ToolReady(CrewletBrainComponent brain, EntityUid tool, CrewletToolState state)
    {
        if (state.Active && !_itemToggle.IsActivated(tool))
            return false;

        if (state.Reagents is not { } reagents)
            return true;

        foreach (var need in reagents)
        {
            if (!_solutions.TryGetSolution(tool, need.Solution, out var solution, out var contents)
                || contents.GetTotalPrototypeQuantity(need.Reagent) < need.Quantity * brain.ToolStockFraction)
                return false;
        }

        return true;
    }

    private void Perform(Entity<CrewletBrainComponent> ent, EntityUid? tool, TimeSpan now)
    {
        var brain = ent.Comp;
        if (now < brain.NextVerbTry)
            return;

        // Read before ApplyTool runs, then passed to DoAfterWait to size the wait.
        var doAfter = NextDoAfter(ent);
        if (!ApplyTool(ent, tool))
        {
            // Only verb actions are retried in place, and only until StepEnds. Every other failure
            // goes to Improvise.
            if (brain.ToolAction != CrewletToolAction.Verb || now >= brain.StepEnds)
            {
                Improvise(ent, now);
                return;
            }

            brain.NextVerbTry = now + brain.VerbRetryInterval;
            var until = now + brain.VerbRetryTime;
            // StepEnds is only ever pulled earlier. With StepEnds at 20s, now at 12s and
            // VerbRetryTime at 5s, it becomes 17s.
            if (until < brain.StepEnds)
                brain.StepEnds = until;
            return;
        }

        var wait = DoAfterWait(ent, doAfter);

        brain.LastHabit = brain.ToolHabit;
        // The untrain window opens after the wait is over.
        brain.UntrainUntil = now + wait + brain.UntrainWindow;

        if (TryToolHabit(brain, out var habit) && habit.Phrase is { } phrase)
            Say(ent, phrase);

        WaitFor(ent, wait, now);
    }

    private void Improvise(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.Target is { } refusal)
        {
            // The refused target goes on cooldown unless it is the tool this crewlet formed
            // itself.
            if (refusal != brain.FormedTool)
                Cooldown(ent, refusal, brain.TargetCooldown, now);
        }

        // A tool is formed only while none has been formed, the habit has a form, the tool target
        // is present and the shape is not blacklisted.
        if (brain.FormedTool == null && TryToolHabit(brain, out var habit) && habit.Form is { } shape
            && Present(brain.ToolTarget) && CanForm(brain, shape))
        {
            if (brain.Target is { } held && _hands.IsHolding(ent.Owner, held))
                _hands.TryDrop(ent.Owner, held, checkActionBlocker: true);

            FormTool(ent, shape, habit.ToolState, now);
            return;
        }

        Retry(ent);
    }

    private void Retry(Entity<CrewletBrainComponent> ent)
    {
        var brain = ent.Comp;
        var activity = brain.Activity;
        // Activity and the incremented count are saved before End and written back afterwards.
        // With HabitRetries at 2, the third failure gives a count of 3 and the crewlet stays
        // ended.
        var count = brain.Count + 1;
        End(ent);
        if (count > brain.HabitRetries)
            return;

        brain.Activity = activity;
        brain.Count = count;
    }

    private static bool Handless(CrewletBrainComponent brain)
    {
        // Handless covers actions that need no held item, habits using an ability, and verbs whose
        // habit is missing or not tooled.
        return brain.ToolAction is CrewletToolAction.Vent or CrewletToolAction.World or CrewletToolAction.Self
                   or CrewletToolAction.Press or CrewletToolAction.Vend
               || brain.ToolHabit is { Ability: not null }
               || brain.ToolAction == CrewletToolAction.Verb && (brain.ToolHabit is not { } key || !Tooled(key));
    }

    private float ApproachRange(CrewletBrainComponent brain)
    {
        if (brain.ToolHabit is { Ability: { } ability })
            return CastReach(brain, ability);

        // A verb aimed at a mob uses melee range even though verbs are otherwise often handless.
        if (brain.ToolAction == CrewletToolAction.Verb && _mobStateQuery.HasComp(brain.ToolTarget))
            return brain.MeleeRange;

        if (Handless(brain))
            return brain.InteractRange;

        return brain.MeleeRange;
    }
}
