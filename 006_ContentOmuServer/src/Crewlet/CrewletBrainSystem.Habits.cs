/*
 * Habit learning for the crewlet brain, plus the activity routines it runs. Observed actions are
 * held as watches that UpdateWatches steps through the Seen, DoAfter, Settle and Counted states. A
 * watch that settles is passed to Tally, which merges it into the habit list; Trim caps the
 * candidate habits and Rebalance promotes or demotes learned ones. Learned actions are replayed
 * through verbs, vending or stored UI messages. The hunt, wake, eat, wander and idle routines
 * share brain.Step, Target and StepEnds, and each tick they move through picking, approaching,
 * acting and waiting before calling End or Switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Content.Omu.Shared.Crewlet;
using Content.Server.Administration.Logs;
using Content.Shared.Access.Components;
using Content.Shared.Chat;
using Content.Shared.Cuffs.Components;
using Content.Shared.Database;
using Content.Shared.DoAfter;
using Content.Shared.Emag.Components;
using Content.Shared.IdentityManagement;
using Content.Shared.Popups;
using Content.Shared.VendingMachines;
using Content.Shared.Verbs;
using Robust.Shared.GameObjects;
using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using static Content.Omu.Server.Crewlet.CrewletVocab;

namespace Content.Omu.Server.Crewlet;

public sealed partial class CrewletBrainSystem : EntitySystem
{
    /// <summary>
    /// Builds the flags describing uid as the crewlet sees it. An entity without mob state gets
    /// None, so it never gets the Owner flag, even when it is KnownOwner.
    /// </summary>
    private CrewletFacts Facts(Entity<CrewletBrainComponent> ent, EntityUid uid)
    {
        if (!_mobStateQuery.TryComp(uid, out var mobState))
            return CrewletFacts.None;

        var facts = CrewletFacts.None;

        if (_mobState.IsCritical(uid, mobState))
            facts |= CrewletFacts.Critical;
        if (_mobState.IsDead(uid, mobState))
            facts |= CrewletFacts.Dead;
        // Passing a null target asks only whether uid can interact at all, so a stunned or
        // otherwise blocked mob counts as Helpless.
        if (!_actionBlocker.CanInteract(uid, null))
            facts |= CrewletFacts.Helpless;
        if (TryComp<CuffableComponent>(uid, out var cuffable) &&
            _cuffable.IsCuffed((uid, cuffable)))
            facts |= CrewletFacts.Cuffed;
        if (_buckle.IsBuckled(uid))
            facts |= CrewletFacts.Buckled;
        if (uid == ent.Comp.KnownOwner)
            facts |= CrewletFacts.Owner;

        // Without a reputation component only the state and owner flags are returned.
        if (!TryComp<CrewletReputationComponent>(ent, out var reputation))
            return facts;

        var opinion = _reputation.GetOpinion((ent.Owner, reputation), uid);
        // Because this is else-if, Liked wins if the thresholds overlap. An opinion strictly
        // between them, for example 3 with thresholds 10 and -10, adds neither flag.
        if (opinion >= reputation.FriendlyThreshold)
            facts |= CrewletFacts.Liked;
        else if (opinion <= reputation.WaryThreshold)
            facts |= CrewletFacts.Disliked;

        return facts;
    }

    /// <summary>
    /// Looks up the verb without forcing it, and returns false when it is missing or disabled, so
    /// callers can treat the habit as not doable right now.
    /// </summary>
    private bool RunVerb(Entity<CrewletBrainComponent> ent, EntityUid target, CrewletHabitKey key)
    {
        var verb = FindVerb(ent, target, key, false);
        if (verb is null || verb.Disabled)
            return false;

        _verbs.ExecuteVerb(verb, ent.Owner, target);
        return true;
    }

    private Verb? FindVerb(Entity<CrewletBrainComponent> ent, EntityUid target, CrewletHabitKey key, bool force)
    {
        // The key stores the verb class by its type name. A name that matches no registered verb
        // type gives null, not an exception.
        var type = Verb.VerbTypes.FirstOrDefault(type => type.Name == key.VerbType);
        if (type is null)
            return null;

        // Verbs are gathered on the target with the crewlet as user, and the first one whose
        // composed name matches the key is used.
        foreach (var verb in _verbs.GetLocalVerbs(target, ent.Owner, type, force))
        {
            if (VerbName(verb) == key.Verb)
                return verb;
        }

        return null;
    }

    /// <summary>
    /// A null category interpolates as empty, so "Pick up" with no category becomes " Pick up" and
    /// then trims to "Pick up", matching plain verb text.
    /// </summary>
    private static string VerbName(Verb verb) => $"{verb.Category?.Text} {verb.Text}".Trim();

    /// <summary>
    /// A machine qualifies only if it is whole, not mid-eject, powered and holding at least one
    /// item. Contraband stock counts only when the machine's Contraband flag is set.
    /// </summary>
    private bool CanVend(EntityUid uid)
    {
        if (!_vendingQuery.TryComp(uid, out var vending) ||
            vending.Broken ||
            vending.Ejecting ||
            !_power.IsPowered(uid))
        {
            return false;
        }

        return Stocked(vending.Inventory) ||
               vending.Contraband && Stocked(vending.ContrabandInventory);
    }

    private bool Authorized(EntityUid crewlet, EntityUid machine)
    {
        // A machine with no access reader, or one that is emagged, lets anyone use it.
        if (!TryComp(machine, out AccessReaderComponent? reader) ||
            HasComp<EmaggedComponent>(machine))
        {
            return true;
        }

        // Gathers the crewlet's own access items, then their tags and station record keys, and
        // lets the reader judge all of them together.
        var access = _accessReader.FindPotentialAccessItems(crewlet);
        var tags = _accessReader.FindAccessTags(crewlet, access);
        _accessReader.FindStationRecordKeys(crewlet, out var records, access);
        return _accessReader.IsAllowed(tags, records, machine, reader);
    }

    private static bool Stocked(
        Dictionary<string, VendingMachineInventoryEntry> inventory
    )
    {
        // Returns on the first entry with stock, so an empty dictionary, or one where every entry
        // is zero, is unstocked.
        foreach (var entry in inventory.Values)
        {
            if (entry.Amount > 0)
                return true;
        }

        return false;
    }

    private bool Vend(Entity<CrewletBrainComponent> ent, EntityUid machine)
    {
        // Requires the crewlet to be within 1.5 units with nothing blocking, able to interact, and
        // allowed by the vending system, as well as the machine passing CanVend.
        if (!CanVend(machine) ||
            !_interaction.InRangeAndAccessible(
                ent.Owner,
                machine,
                1.5f
            ) ||
            !_actionBlocker.CanInteract(ent, machine) ||
            !_vending.IsAuthorized(machine, ent.Owner))
        {
            return false;
        }

        _vending.EjectRandom(machine, false);
        return true;
    }

    private bool Press(Entity<CrewletBrainComponent> ent, EntityUid machine, CrewletHabitKey key)
    {
        // Only keys that Tally has recorded in Presses can be replayed.
        if (!ent.Comp.Presses.TryGetValue(key, out var message))
            return false;

        // If the crewlet does not already have the interface open, it activates the machine the
        // way a player would, to try to open it.
        if (!_ui.IsUiOpen(machine, message.UiKey, ent.Owner))
        {
            _interaction.InteractionActivate(
                ent,
                machine,
                true,
                true,
                true,
                null,
                true
            );
        }

        // Checks again because activation may not have opened the interface; without the open UI
        // the message would have no session.
        if (!_ui.IsUiOpen(machine, message.UiKey, ent.Owner))
            return false;

        // The stored message is stamped with the crewlet as actor before it is raised, then the UI
        // is closed without prediction.
        message.Actor = ent.Owner;
        _ui.RaiseUiMessage(machine, message.UiKey, message);
        _ui.CloseUi(machine, message.UiKey, ent.Owner, predicted: false);
        return true;
    }

    private void UpdateWatches(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var watches = ent.Comp.Watches;

        // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
        // Advance edits a local copy, so a kept watch is written back.
        for (var i = watches.Count - 1; i >= 0; i--)
        {
            var watch = watches[i];
            if (Advance(ent.Comp, ref watch, now))
                watches[i] = watch;
            else
                watches.RemoveAt(i);
        }
    }

    /// <summary>
    /// Returning false drops the watch. For example, with Seen at 10s, a one second DoAfterGrace
    /// and a three second settle time, a watch with no do-after moves to Settle at 11s and is
    /// checked at 13s.
    /// </summary>
    private bool Advance(
        CrewletBrainComponent brain,
        ref CrewletWatch watch,
        TimeSpan now
    )
    {
        switch (watch.State)
        {
            case CrewletWatchState.Seen:
                // A matching do-after started after the sighting switches the watch to tracking
                // that do-after.
                if (StartedDoAfter(watch) is { } doAfter)
                {
                    watch.State = CrewletWatchState.DoAfter;
                    watch.DoAfter = doAfter;
                    return true;
                }

                if (now < watch.Seen + DoAfterGrace)
                    return true;

                watch.State = CrewletWatchState.Settle;
                watch.CheckAt = watch.Seen + brain.HabitSettleTime;
                // When no do-after appears, the watch is kept only if Sent holds and it is Handled
                // or Expendable. Its settle time is measured from Seen, not from now.
                return Sent(watch) && (watch.Handled || watch.Expendable);

            case CrewletWatchState.DoAfter:
                // The watch is dropped if its do-after vanished or was cancelled, or if
                // HabitWatchTime has passed since the sighting.
                var running = OwnerDoAfter(watch.Owner, watch.DoAfter);
                if (running is null ||
                    running.Cancelled ||
                    now - watch.Seen > brain.HabitWatchTime)
                {
                    return false;
                }

                if (running.Completed)
                {
                    // After completion the settle period starts from the completion time. A
                    // Released watch loses its Form.
                    watch.State = CrewletWatchState.Settle;
                    watch.CheckAt = now + brain.HabitSettleTime;
                    if (Released(watch))
                        watch.Form = null;
                }
                return true;

            case CrewletWatchState.Settle:
                if (now < watch.CheckAt)
                    return true;

                // Expendable watches are dropped right after being tallied. The others stay
                // Counted for HabitWatchTime.
                Tally(brain, watch);
                watch.State = CrewletWatchState.Counted;
                watch.CheckAt = now + brain.HabitWatchTime;
                return !watch.Expendable;

            default:
                // Counted and any other state simply linger until CheckAt.
                return now < watch.CheckAt;
        }
    }

    /// <summary>
    /// Searches linearly by do-after index. It returns null when the owner has no do-after
    /// component or the index is gone.
    /// </summary>
    private DoAfter? OwnerDoAfter(EntityUid owner, ushort index)
    {
        if (!TryComp<DoAfterComponent>(owner, out var component))
            return null;

        foreach (var (doAfterIndex, doAfter) in component.DoAfters)
        {
            if (doAfterIndex == index)
                return doAfter;
        }

        return null;
    }

    private ushort? StartedDoAfter(CrewletWatch watch)
    {
        if (!TryComp<DoAfterComponent>(watch.Owner, out var component))
            return null;

        foreach (var (index, doAfter) in component.DoAfters)
        {
            // Skips finished do-afters and those begun before the sighting. Because && binds
            // tighter than ||, a do-after is skipped only when neither its Target nor its
            // EventTarget is the watched target.
            if (doAfter.Cancelled ||
                doAfter.Completed ||
                doAfter.StartTime < watch.Seen ||
                doAfter.Args.Target != watch.Target &&
                doAfter.Args.EventTarget != watch.Target)
            {
                continue;
            }

            return index;
        }

        return null;
    }

    /// <summary>
    /// For an existing habit, Count rises and Varied gains every fact bit that differs between the
    /// habit and this watch. For example, a habit with Liked|Buckled and a watch with Liked adds
    /// Buckled. Once Form is null it stays null; otherwise it takes the watch's form.
    /// </summary>
    private void Tally(CrewletBrainComponent brain, CrewletWatch watch)
    {
        var key = watch.Key;
        var habits = brain.Habits;
        var index = IndexOf(habits, key);

        if (index >= 0)
        {
            var habit = habits[index];
            habit.Count++;
            habit.Varied |= habit.Facts ^ watch.Facts;
            habit.ToolState = Common(habit.ToolState, watch.ToolState);
            habit.Form = habit.Form is null ? null : watch.Form;
            habits[index] = habit;
        }
        else
        {
            // A new habit starts with a count of 1, unlearned, with no varied facts. It is
            // appended at the end, which Trim depends on.
            habits.Add(new CrewletHabit(key, 1, false, watch.Risky, watch.Facts, CrewletFacts.None, watch.ToolState, watch.Form, null));
            Trim(brain);
        }

        // The latest press message for the key replaces any older one, so Press replays the most
        // recent UI action.
        if (watch.Press is { } press)
            brain.Presses[key] = press;

        // Duration makes the window symmetric, so an owner line said shortly before or after the
        // sighting binds to the habit as its phrase.
        if (brain.OwnerLine is { } line &&
            (watch.Seen - brain.OwnerLineAt).Duration() <= brain.PhraseWindow)
        {
            Bind(brain, key, line);
        }

        Link(brain, watch);
        Rebalance(brain);
    }

    private static void Bind(CrewletBrainComponent brain, CrewletHabitKey key, string line)
    {
        // Does nothing if the habit is gone.
        var index = IndexOf(brain.Habits, key);
        if (index < 0)
            return;

        var habits = brain.Habits;
        var habit = habits[index];
        habit.Phrase = line;
        habits[index] = habit;
    }

    private void Untrain(Entity<CrewletBrainComponent> ent)
    {
        var brain = ent.Comp;
        // Only the last habit can be undone, and only before UntrainUntil. LastHabit is cleared
        // even when that habit no longer exists.
        if (brain.LastHabit is not { } key || _timing.CurTime >= brain.UntrainUntil)
            return;

        brain.LastHabit = null;
        var index = IndexOf(brain.Habits, key);
        if (index < 0)
            return;

        brain.Habits.RemoveAt(index);
        // The stored press is removed along with the habit, and Rebalance runs so a waiting
        // candidate can take the freed learned slot.
        brain.Presses.Remove(key);
        Forget(brain, key);
        Rebalance(brain);

        _chat.TryEmoteWithChat(
            ent.Owner,
            brain.UntrainEmote,
            ChatTransmitRange.Normal,
            false,
            forceEmote: true
        );
    }

    private static int IndexOf(List<CrewletHabit> habits, CrewletHabitKey key)
    {
        // Returns the first match, or -1 when none is found.
        for (var i = 0; i < habits.Count; i++)
        {
            if (habits[i].Key == key)
                return i;
        }

        return -1;
    }

    // Former learned habits do not consume fresh-candidate memory.
    private static void Trim(CrewletBrainComponent brain)
    {
        var habits = brain.Habits;
        var candidates = 0;
        var weakest = -1;

        // The loop stops before the last entry, so the habit Tally just appended is never counted
        // or evicted. For example, with MaxCandidates 3, three older candidates plus the new one
        // evict the lowest-count older candidate, earliest on ties, and its press.
        for (var i = 0; i < habits.Count - 1; i++)
        {
            if (habits[i].Learned)
                continue;

            candidates++;
            if (weakest < 0 || habits[i].Count < habits[weakest].Count)
                weakest = i;
        }

        if (candidates < brain.MaxCandidates || weakest < 0)
            return;

        brain.Presses.Remove(habits[weakest].Key);
        habits.RemoveAt(weakest);
    }

    private static void Rebalance(CrewletBrainComponent brain)
    {
        var habits = brain.Habits;

        // Each pass promotes the highest-count unlearned habit that has reached its threshold.
        while (true)
        {
            var promote = -1;
            var weakest = -1;
            var learned = 0;

            for (var i = 0; i < habits.Count; i++)
            {
                var habit = habits[i];
                if (habit.Learned)
                {
                    learned++;
                    if (weakest < 0 || habit.Count < habits[weakest].Count)
                        weakest = i;
                    continue;
                }

                if (habit.Count >= LearnThreshold(brain, habit) &&
                    (promote < 0 || habit.Count > habits[promote].Count))
                {
                    promote = i;
                }
            }

            if (promote < 0)
                return;

            // When the learned slots are full, the weakest learned habit is swapped out only if
            // the candidate's count is strictly higher. For example, with MaxHabits 2, learned
            // counts 5 and 7, and a candidate at 6, the 5 is demoted. The demoted habit has the
            // lowest count among the learned, so it cannot swap straight back and the loop ends.
            if (learned >= brain.MaxHabits)
            {
                if (weakest < 0 || habits[promote].Count <= habits[weakest].Count)
                    return;

                habits[weakest] = habits[weakest] with { Learned = false };
            }

            habits[promote] = habits[promote] with { Learned = true };
        }
    }

    /// <summary>
    /// Risky takes precedence over the chore threshold.
    /// </summary>
    private static int LearnThreshold(CrewletBrainComponent brain, CrewletHabit habit)
    {
        if (habit.Risky)
            return brain.RiskyLearnAfter;

        return Chore(habit.Key) ? brain.ChoreLearnAfter : brain.LearnAfter;
    }

    private EntProtoId? PrototypeOf(EntityUid uid)
    {
        // Entities without a prototype give null.
        return TryComp(uid, out MetaDataComponent? meta) && meta.EntityPrototype is { } prototype
            ? new EntProtoId(prototype.ID)
            : null;
    }

    private void RunHunt(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;

        // Begin returning false aborts this tick. The hunt deadline is set only when a new prey is
        // picked.
        if (brain.Step == CrewletStep.Pick)
        {
            var nearest = PickNearest(ent, brain.Prey, CrewletPick.Prey, now);

            if (!Begin(ent, nearest, brain.MeleeRange, now))
                return;

            brain.HuntUntil = now + brain.HuntTime;
        }

        // A prey that is gone or inside a container ends the hunt.
        if (brain.Target is not { } prey ||
            !Present(prey) ||
            _container.IsEntityInContainer(prey))
        {
            End(ent);
            return;
        }

        // The devour wait is checked before the hunt deadline, so a started devour is not cut off
        // by HuntUntil. The prey is eaten only if it is still within InteractRange when the wait
        // ends.
        if (brain.Step == CrewletStep.Wait)
        {
            if (now < brain.StepEnds)
                return;

            if (DistanceTo(ent, prey) <= brain.InteractRange)
                Devour(ent, prey);

            End(ent);
            return;
        }

        if (now >= brain.HuntUntil)
        {
            End(ent);
            return;
        }

        if (brain.Step == CrewletStep.Approach)
        {
            // Only Moving, Failed and TimedOut have cases. Any other result, such as Arrived,
            // falls through to the Act step.
            switch (Move(ent, now))
            {
                case CrewletMove.Moving:
                    return;
                case CrewletMove.Failed:
                    Fail(ent, now);
                    return;
                case CrewletMove.TimedOut:
                    End(ent);
                    return;
            }

            brain.Step = CrewletStep.Act;
        }

        // A prey that has moved out of reach is chased again rather than struck.
        if (DistanceTo(ent, prey) > brain.InteractRange)
        {
            Approach(ent, prey, brain.MeleeRange, now);
            return;
        }

        // A living prey is struck each tick until it dies. Only a dead prey starts the announced
        // devour wait.
        if (!_mobState.IsDead(prey))
        {
            Strike(ent, prey, false);
            return;
        }

        var crewlet = Identity.Entity(ent, EntityManager);
        _popup.PopupEntity(
            Loc.GetString(
                brain.DevourStartText,
                ("crewlet", crewlet),
                ("prey", prey)
            ),
            ent,
            PopupType.LargeCaution
        );

        WaitFor(ent, brain.DevourTime, now);
    }

    private void Devour(Entity<CrewletBrainComponent> ent, EntityUid prey)
    {
        var brain = ent.Comp;

        _adminLog.Add(
            LogType.Action,
            LogImpact.Low,
            $"{ToPrettyString(ent):user} devoured {ToPrettyString(prey):target}"
        );

        var crewlet = Identity.Entity(ent, EntityManager);
        _popup.PopupEntity(
            Loc.GetString(
                brain.DevourText,
                ("crewlet", crewlet),
                ("prey", prey)
            ),
            ent,
            PopupType.LargeCaution
        );

        // The effect reads the prey's transform, so it must be spawned before the prey is queued
        // for deletion.
        SpawnAtPosition(
            brain.DevourEffect,
            Transform(prey).Coordinates
        );

        _crewlet.DropEverything(prey);
        _hunger.ModifyHunger(ent, brain.DevourNutrition);
        QueueDel(prey);
    }

    private bool WantsWakeSleeper(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        // Requires a finished scan, known sleepers and a ready cooldown. The chosen sleeper is
        // stored in Candidate only when this returns true.
        if (!ent.Comp.Scanned ||
            ent.Comp.Sleepers.Count == 0 ||
            !IsReady(ent.Comp, CrewletActivity.WakeSleeper, now) ||
            PickNearest(
                ent,
                ent.Comp.Sleepers,
                CrewletPick.Sleeper,
                now
            ) is not { } sleeper)
        {
            return false;
        }

        ent.Comp.Candidate = sleeper;
        return true;
    }

    private bool WantsEat(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        if (!ent.Comp.Scanned ||
            ent.Comp.Edibles.Count == 0 ||
            !(IsHungry(ent) || IsThirsty(ent)) ||
            !IsReady(ent.Comp, CrewletActivity.Eat, now) ||
            PickNearest(
                ent,
                ent.Comp.Edibles,
                CrewletPick.Food,
                now
            ) is not { } edible)
        {
            return false;
        }

        ent.Comp.Candidate = edible;
        return true;
    }

    private void RunWakeSleeper(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        // Ends as soon as the sleeper is gone or has stopped sleeping.
        if (ent.Comp.Target is not { } sleeper ||
            !Present(sleeper) ||
            !_sleepingQuery.HasComp(sleeper))
        {
            End(ent);
            return;
        }

        if (ent.Comp.Step == CrewletStep.Pick)
        {
            // The sleeper is put on cooldown when picked, so it is not chosen again right away
            // whatever the outcome.
            Cooldown(ent, sleeper, ent.Comp.TargetCooldown, now);
            Approach(ent, sleeper, ent.Comp.MeleeRange, now);
        }

        var move = Move(ent, now);
        if (move == CrewletMove.Moving)
            return;

        // Interacts only on arrival. Every result except Moving ends the activity.
        if (move == CrewletMove.Arrived)
            Interact(ent, sleeper);

        End(ent);
    }

    private void RunEat(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;

        // The wait step is handled before the target check, so eating finishes even if the edible
        // has already gone.
        if (brain.Step == CrewletStep.Wait)
        {
            if (now >= brain.StepEnds)
                End(ent);
            return;
        }

        if (brain.Target is not { } edible ||
            !Present(edible))
        {
            End(ent);
            return;
        }

        if (brain.Step == CrewletStep.Pick)
            Approach(ent, edible, brain.MeleeRange, now);

        var move = Move(ent, now);
        if (move == CrewletMove.Moving)
            return;

        // A failed approach, or failing to use the edible, puts the edible on cooldown and fails
        // the activity.
        if (move != CrewletMove.Arrived || !UseAlternative(ent, edible, now))
        {
            Cooldown(ent, edible, brain.TargetCooldown, now);
            Fail(ent, now);
        }
    }

    private void RunWander(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        if (ent.Comp.Step == CrewletStep.Pick)
        {
            // Picks a spot near the known owner, or near the crewlet itself when there is no
            // owner. Finding no spot falls back to Idle.
            if (PickSpot(ent, ent.Comp.KnownOwner ?? ent.Owner, ent.Comp.FollowCloseRange)
                is not { } spot)
            {
                Switch(ent, CrewletActivity.Idle, now);
                return;
            }

            SetCourse(ent, spot, ent.Comp.WanderRange, ent.Comp.MoveTimeout, now, CrewletStep.Approach);
        }

        // Any movement result other than Moving returns the crewlet to Idle.
        if (Move(ent, now) == CrewletMove.Moving)
            return;

        Switch(ent, CrewletActivity.Idle, now);
    }

    private void RunIdle(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;

        if (brain.Step == CrewletStep.Pick)
        {
            // The first tick only sets a random pause between MinIdleTime and MaxIdleTime.
            WaitFor(ent, _random.Next(brain.MinIdleTime, brain.MaxIdleTime), now);
            return;
        }

        if (now < brain.StepEnds)
            return;

        SayCreepyLine(ent);

        // Weights are subtracted in order until the draw goes negative. With Wander 0.5 and Eat
        // 0.3, a draw of 0.6 picks Eat. A draw of 0.9 picks nothing and ends, as does a chosen
        // activity that is not ready, since the loop breaks instead of trying the next one.
        var draw = _random.NextFloat();
        foreach (var (activity, weight) in brain.IdleWeights)
        {
            draw -= weight;
            if (draw >= 0)
                continue;

            if (!IsReady(brain, activity, now))
                break;

            Switch(ent, activity, now);
            return;
        }

        End(ent);
    }
}
