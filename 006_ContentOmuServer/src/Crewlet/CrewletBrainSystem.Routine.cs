using Content.Shared.Hands.Components;
using Content.Shared.Movement.Components;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// Routines: the marks the owner's own motion leaves in the tally, read
/// back as the chance that one habit leads to another, and the scan
/// that turns that chance into something this crewlet will try to
/// do.
/// </summary>
public sealed partial class CrewletBrainSystem
{
    /// <summary>
    /// Links a watched habit to the one seen before it, strengthening the
    /// routine between them when it follows on within the window.
    /// </summary>
    private static void Link(CrewletBrainComponent brain, CrewletWatch watch)
    {
        if (brain.LastTally is { } last)
        {
            if (watch.Seen <= last.Seen)
                return; // the same item of news, delivered twice

            // Outside the window the pair is not counted, but the watch still becomes the last
            // tally below, so the next habit can link to it.
            if (watch.Seen - last.Seen <= brain.RoutineWindow && Follows(last, watch))
                Strengthen(brain, last.Key, watch.Key);
        }

        brain.LastTally = watch;
    }

    /// <summary>
    /// Whether <paramref name="next"/> follows on from <paramref name="last"/>:
    /// the same habit again, made after the last one's tick, or touching
    /// what the last one touched.
    /// </summary>
    private static bool Follows(CrewletWatch last, CrewletWatch next)
    {
        if (next.Key == last.Key || next.Made > last.Tick)
            return true;

        return Touched(last, next.Target) || next.Tool is { } tool && Touched(last, tool);
    }

    /// <summary>Whether the watch had <paramref name="uid"/> as its target or its tool.</summary>
    private static bool Touched(CrewletWatch watch, EntityUid uid)
        => watch.Target == uid || watch.Tool == uid;

    /// <summary>Counts <paramref name="from"/> leading to <paramref name="to"/> once more, evicting the weakest routine when full.</summary>
    private static void Strengthen(CrewletBrainComponent brain, CrewletHabitKey from, CrewletHabitKey to)
    {
        var routines = brain.Routines;
        // The weakest is tracked in the same pass. Ties keep the earliest routine, and it is used
        // only when the pair is new, since a match returns first.
        var weakest = -1;
        for (var i = 0; i < routines.Count; i++)
        {
            var routine = routines[i];
            if (routine.From == from
                && routine.To == to)
            {
                routines[i] = routine with { Count = routine.Count + 1 };
                return;
            }

            if (weakest < 0 || routine.Count < routines[weakest].Count)
                weakest = i;
        }

        // Weakest stays -1 only for an empty list, so nothing is removed then. A new pair starts
        // at a count of 1.
        if (routines.Count >= brain.MaxRoutines && weakest >= 0)
            routines.RemoveAt(weakest);

        routines.Add(new CrewletRoutine(from, to, 1));
    }

    /// <summary>
    /// Drops every routine that starts or ends in <paramref name="key"/>.
    /// </summary>
    private static void Forget(CrewletBrainComponent brain, CrewletHabitKey key)
        => brain.Routines.RemoveAll(routine => routine.From == key || routine.To == key);

    /// <summary>
    /// Acts out the next step of the chain this crewlet last followed, if it
    /// is carrying one and there is any length left in it. False otherwise.
    /// </summary>
    private bool Continue(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        // ToolHabit is the head of the chain being followed. Chain counts the steps taken, up to
        // RoutineSteps.
        if (brain.ToolHabit is not { } from || brain.Chain >= brain.RoutineSteps)
            return false;

        // Set only when the current target is the item in hand. A chain step may pick that same
        // item again.
        var held = brain.Target is { } t && _hands.IsHolding(ent.Owner, t) ? t : (EntityUid?) null;
        // Choices from an earlier call are cleared before this one adds its own.
        _toolChoices.Clear();
        Scan(ent);

        // The chains this habit is the head of, each weighted by how often the
        // owner walked it, summed and then drawn from in one pass.
        var total = 0f;
        foreach (var routine in brain.Routines)
        {
            // Pairs seen fewer than RoutineLearnAfter times are not followed, and a step whose
            // habit isn't learned is skipped too.
            if (routine.From != from
                || routine.Count < brain.RoutineLearnAfter)
            {
                continue;
            }

            var next = IndexOf(brain.Habits, routine.To);
            if (next < 0 || !brain.Habits[next].Learned)
                continue;

            total += AddStepChoice(ent, brain.Habits[next], from, held, routine.Count, now);
        }

        _scan.Clear();
        if (TakeChoice(ent, total, now) is not { } target)
            return false;

        // Counted before acting, so a step that goes wrong later still uses up the chain's length.
        brain.Chain++;
        // Picking the held item keeps it and carries it to ToolSpot. Any other pick first drops or
        // deletes what is held.
        if (held is { } h && target == h)
            SetCourse(ent, brain.ToolSpot, brain.MeleeRange, brain.MoveTimeout, now, CrewletStep.Escort);
        else
        {
            Release(ent);
            BeginToolUse(ent, target, now);
        }

        return true;
    }

    /// <summary>
    /// Adds one step of a chain to the choice, at <paramref name="weight"/>: a
    /// habit shaped for the tool in hand is checked against that tool, any
    /// other goes through the plain habit choice.
    /// </summary>
    private float AddStepChoice(Entity<CrewletBrainComponent> ent, CrewletHabit habit, CrewletHabitKey from, EntityUid? held, float weight, TimeSpan now)
    {
        var key = habit.Key;
        // False only when repeating the same habit with an action other than Press.
        var revisit = key != from || key.Action == CrewletToolAction.Press;
        // With nothing held, an untooled habit, or a tool of the wrong shape, the step goes
        // through the plain habit choice.
        if (held is not { } heldTool || !Tooled(key) || !ToolShaped(ent.Comp, key, heldTool))
            return AddHabitChoice(ent, habit, weight, revisit, now);

        // A tool-shaped step that can't go ahead adds nothing and does not fall back to the plain
        // choice. A Self action targets the crewlet itself.
        if (!ToolFits(ent, null, habit, heldTool)
            || key.Ability is { } ability && !CastReady(ent.Comp, ability)
            || (key.Action == CrewletToolAction.Self
                ? ent.Owner
                : FindToolTarget(ent, null, habit, heldTool, revisit, now)) is not { } target)
            return 0;

        return AddChoice(key.Action, weight, heldTool, target, key);
    }

    /// <summary>
    /// Puts the frame's tool down where it is. A formed one is deleted, and a
    /// carried one dropped.
    /// </summary>
    private void Release(Entity<CrewletBrainComponent> ent)
    {
        if (ent.Comp.FormedTool is { } formed)
        {
            // Cleared before the delete so the brain holds no reference to a deleted entity.
            ent.Comp.FormedTool = null;
            Del(formed);
        }
        else if (HeldItem(ent.Owner) is { } held)
            _hands.TryDrop(ent.Owner, held);
    }

    /// <summary>
    /// Walks while keeping away, or, unless jealous, while near an owner who
    /// isn't sprinting.
    /// </summary>
    private void MatchGait(Entity<CrewletBrainComponent> ent)
    {
        var brain = ent.Comp;
        // && binds tighter than ||. KeepAway always walks. Otherwise the crewlet walks only when
        // not jealous, within CatchUpRange, and the owner has a mover that isn't sprinting. An
        // owner with no InputMoverComponent means running.
        var walk = brain.Activity == CrewletActivity.KeepAway
                   || brain.Activity != CrewletActivity.Jealous
                   && brain.OwnerDistance <= brain.CatchUpRange
                   && TryComp(brain.KnownOwner, out InputMoverComponent? mover)
                   && !mover.Sprinting;

        SetWalking(ent, walk);
    }
}
