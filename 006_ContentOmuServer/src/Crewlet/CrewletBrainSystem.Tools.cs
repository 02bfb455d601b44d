using System.Linq;
using System.Numerics;
using Content.Omu.Shared.Paper;
using Content.Shared.Clothing.Components;
using Content.Shared.Crayon;
using Content.Shared.Decals;
using Content.Shared.Inventory.Events;
using Content.Shared.Paper;
using Robust.Shared.Map;
using Robust.Shared.Random;

// ReSharper disable MismatchedFileName
namespace Content.Omu.Server.Crewlet;

public sealed partial class CrewletBrainSystem
{
    #region Tools

    /// Pick a tool use: a taught use or a learned habit, weighted by how well it is learned.
    private EntityUid? PickToolUse(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;

        _toolChoices.Clear();
        Scan(ent);
        var reflex = brain.Activity == CrewletActivity.Reflex;

        // consider the owner as a tool target only sometimes, so tools are usually used on other things
        if (!reflex && brain.KnownOwner is { } owner && !_random.Prob(brain.OwnerTargetChance))
            _scan.Remove(owner);

        // occasionally use the wrong tool for one of the routines
        if (!reflex && _random.Prob(brain.MixupChance) && AddMixupChoice(ent, now) is var mixup && mixup > 0f)
        {
            // The scan list is shared, so it is emptied before every return to keep it from
            // carrying into the next pick.
            _scan.Clear();
            return TakeChoice(ent, mixup, now);
        }

        var total = 0f;

        // a taught tool use the crewlet has not yet repeated stands teaching, until it has
        if (brain.Activity == CrewletActivity.Tinker)
        {
            for (var i = 0; i < brain.ToolUses.Count; i++)
            {
                // TaughtUses holds indices into ToolUses, so reordering ToolUses changes which
                // uses count as repeated. Untaught uses always count here.
                if (brain.ToolUses[i].Taught && !brain.TaughtUses.Contains(i))
                    continue;

                total += AddToolChoice(ent, brain.ToolUses[i], now);
            }
        }

        foreach (var habit in brain.Habits)
        {
            if (!habit.Learned)
                continue;

            // a reflexive assist fits both routines
            if (!reflex || Reflexive(habit))
                total += AddHabitChoice(ent, habit, HabitWeight(brain, habit), false, now);
        }

        // keep the last thing done from being repeated where something else will do
        if (_toolChoices.Count > 1 && brain.LastHabit is { } last)
        {
            for (var i = 0; i < _toolChoices.Count; i++)
            {
                if (_toolChoices[i].Habit != last)
                    continue;

                // The total must stay equal to the sum of the remaining weights, or the roll in
                // TakeChoice would land past the end of the list. Only the first match is removed.
                total -= _toolChoices[i].Weight;
                _toolChoices.RemoveAt(i);
                break;
            }
        }

        _scan.Clear();
        return TakeChoice(ent, total, now);
    }

    private EntityUid? TakeChoice(Entity<CrewletBrainComponent> ent, float total, TimeSpan now)
    {
        // The list is cleared even on an empty pick, so stale choices never carry over.
        if (total <= 0f)
        {
            _toolChoices.Clear();
            return null;
        }

        var roll = _random.NextFloat() * total;
        // The last choice is the fallback for when float rounding leaves the roll at or above zero
        // after every weight is subtracted. With weights 2, 1, 3 and a roll of 2.5, the roll drops
        // to 0.5 and then to -0.5, so the second choice is taken.
        var choice = _toolChoices[^1];

        foreach (var candidate in _toolChoices)
        {
            roll -= candidate.Weight;
            if (roll < 0f)
            {
                choice = candidate;
                break;
            }
        }

        // The list is cleared before returning, so the next pick starts empty.
        _toolChoices.Clear();

        var brain = ent.Comp;
        brain.ToolAction = choice.Action;
        brain.ToolTarget = choice.Target;
        brain.ToolSpot = choice.Spot;
        brain.ToolHabit = choice.Habit;

        // a tool used on it counts as done with the thing for a while
        if (choice.Target is { } target && target != ent.Owner)
        {
            Cooldown(ent, target, brain.TargetCooldown, now);
            // ChainTargets lets a revisiting habit reach this target in FindToolTarget while its
            // cooldown is still running. The crewlet itself never gets a cooldown or a chain
            // entry.
            brain.ChainTargets.Add(target);
        }

        // This is the tool, the crewlet itself for a floor cast, or the target when no tool is
        // used.
        return choice.First;
    }

    private float AddToolChoice(Entity<CrewletBrainComponent> ent, CrewletToolUse use, TimeSpan now)
    {
        if (use.Weight <= 0f)
            return 0f;

        // without a known owner there is no signature to sign with
        if (use.Action == CrewletToolAction.Sign && ent.Comp.KnownOwner == null)
            return 0f;

        // When a use is given, ToolFits and UseFits read only the use, so the habit argument is
        // never read on this path.
        if (FindTool(ent, use, default!, now) is not { } tool)
            return 0f;

        if (use.Action == CrewletToolAction.Floor)
        {
            if (PickSpot(ent, ent.Owner, ent.Comp.ToolFloorRange) is not { } floorSpot)
                return 0f;

            _toolChoices.Add(new CrewletToolChoice(use.Action, use.Weight, tool, null, floorSpot, null));
            return use.Weight;
        }

        if (FindToolTarget(ent, use, default!, tool, false, now) is not { } target)
            return 0f;

        return AddChoice(use.Action, use.Weight, tool, target, null);
    }

    private static float HabitWeight(CrewletBrainComponent brain, CrewletHabit habit)
    {
        // The cap applies before the chore multiplier, so a chore can go past MaxHabitWeight. For
        // example, a count of 4 at HabitWeight 0.5 gives 2, which is capped to 1.5; a ChoreWeight
        // of 2 then makes it 3.
        var weight = MathF.Min(habit.Count * brain.HabitWeight, brain.MaxHabitWeight);
        return Chore(habit.Key) ? weight * brain.ChoreWeight : weight;
    }

    private float AddHabitChoice(Entity<CrewletBrainComponent> ent, CrewletHabit habit, float weight, bool revisit, TimeSpan now)
    {
        var key = habit.Key;

        // a bolted-on power only counts once its cooldown is up
        if (key.Ability is { } ability && !CastReady(ent.Comp, ability))
            return 0f;

        // a power cast on the floor needs no tool or target, only a spot in reach
        if (key.Action == CrewletToolAction.Floor && key.Ability is { } floorAbility)
        {
            if (PickSpot(ent, ent.Owner, CastReach(ent.Comp, floorAbility)) is not { } floor)
                return 0f;

            _toolChoices.Add(new CrewletToolChoice(key.Action, weight, ent.Owner, null, floor, key));
            return weight;
        }

        EntityUid? tool = null;
        if (Tooled(key))
        {
            tool = FindTool(ent, null, habit, now);
            // A tooled habit without a tool still goes ahead when the item can be formed. The tool
            // then stays null, and the target becomes the first entity of the choice.
            if (tool == null && !(habit.Form is { } made && CanForm(ent.Comp, made)))
                return 0f;
        }

        // Self habits skip FindToolTarget, so no cooldown or sight check applies to them.
        EntityUid? found = key.Action == CrewletToolAction.Self
            ? ent.Owner
            : FindToolTarget(ent, null, habit, tool, revisit, now);

        if (found is not { } target)
            return 0f;

        return AddChoice(key.Action, weight, tool ?? target, target, key);
    }

    private float AddChoice(CrewletToolAction action,
        float weight,
        EntityUid first,
        EntityUid target,
        CrewletHabitKey? habit)
    {
        // The spot is the target's own origin.
        _toolChoices.Add(new CrewletToolChoice(action, weight, first, target, new EntityCoordinates(target, Vector2.Zero), habit));
        return weight;
    }

    /// Find a known item to do the work with: the named tool, or the right kind of one.
    private EntityUid? FindTool(Entity<CrewletBrainComponent> ent, CrewletToolUse? use, CrewletHabit habit, TimeSpan now)
    {
        var position = _transform.GetWorldPosition(ent);
        EntityUid? best = null;
        var distance = ent.Comp.VisionRadius;

        foreach (var item in ent.Comp.Items)
        {
            // Starting the distance at VisionRadius caps the search range. At an equal distance,
            // the later item wins.
            if (!IsCandidate(ent, item, CrewletPick.Loot, now) || !ToolFits(ent, use, habit, item))
                continue;

            var at = (_transform.GetWorldPosition(item) - position).Length();

            if (at > distance)
                continue;

            best = item;
            distance = at;
        }

        if (best is not { } nearest)
            return null;

        // Sight is checked only for the nearest item, so the check runs once per search. If that
        // item is out of sight, the result is null even when a farther one is visible.
        return InSight(ent, nearest) ? nearest : null;
    }

    /// Find something to use a tool on: the named thing, or whatever the habit goes with.
    private EntityUid? FindToolTarget(Entity<CrewletBrainComponent> ent,
        CrewletToolUse? use,
        CrewletHabit habit,
        EntityUid? tool,
        bool revisit,
        TimeSpan now)
    {
        var position = _transform.GetWorldPosition(ent);
        EntityUid? best = null;
        var distance = ent.Comp.VisionRadius;

        foreach (var uid in _scan)
        {
            // Excluding the tool keeps it from being chosen as its own target.
            if (uid == ent.Owner || uid == tool || TerminatingOrDeleted(uid))
                continue;

            // the one just used again, only when its action asks for it
            if (!TargetReady(ent.Comp, uid, now) && !(revisit && ent.Comp.ChainTargets.Contains(uid)))
                continue;

            // Anything inside a container is never a target.
            if (_container.IsEntityInContainer(uid))
                continue;

            // the named kind, or the kind this habit goes with
            if (use != null ? !UseFits(ent, use, uid) : !HabitFits(ent, habit, uid))
                continue;

            var at = (_transform.GetWorldPosition(uid) - position).Length();

            if (at > distance)
                continue;

            best = uid;
            distance = at;
        }

        if (best is not { } target)
            return null;

        return InSight(ent, target) ? target : null;
    }

    /// Whether an item is the named tool, or the right kind of one for the habit.
    private bool ToolFits(Entity<CrewletBrainComponent> ent, CrewletToolUse? use, CrewletHabit habit, EntityUid uid)
    {
        if (use != null)
            return _whitelist.IsWhitelistPass(use.Tool, uid);

        return ToolShaped(ent.Comp, habit.Key, uid)
            && HabitTool(ent.Comp, habit.Key.Action, uid)
            && ToolReady(ent.Comp, uid, habit.ToolState);
    }

    private bool ToolShaped(CrewletBrainComponent brain, CrewletHabitKey key, EntityUid uid)
    {
        // a group stands for a family of tools, so each version counts the same
        if (key.ToolGroup is { } group)
            return GroupOf(brain.ToolGroups, uid) == group;

        // An entity with no prototype matches only a habit that names no tool.
        return PrototypeOf(uid) is { } prototype
            ? prototype == key.Tool
            : key.Tool == null;
    }

    private bool UseFits(Entity<CrewletBrainComponent> ent, CrewletToolUse use, EntityUid uid)
    {
        // Mobs are never targets of a taught use.
        return !_mobStateQuery.HasComp(uid)
            && _whitelist.IsWhitelistPass(use.Target, uid)
            && !_whitelist.IsWhitelistPass(ent.Comp.TargetBlacklist, uid)
            && !_whitelist.IsWhitelistPass(use.TargetBlacklist, uid)
            && (use.Action != CrewletToolAction.Sign || Unsigned(ent, uid));
    }

    /// Run the chosen tool use; false when it could not be done, so the routine can retry.
    private bool ApplyTool(Entity<CrewletBrainComponent> ent, EntityUid? tool)
    {
        var brain = ent.Comp;

        // a bolted-on power is cast as it stands, needing nothing in hand
        if (brain.ToolHabit is { Ability: { } spell })
            return Cast(ent, spell);

        // Every case returns here. Other actions fall through to a hand interaction on the target.
        switch (brain.ToolAction)
        {
            case CrewletToolAction.Floor:
                if (tool is { } crayon)
                    PickDrawing(ent, crayon);

                // Drawing counts as done whether or not the interaction placed anything.
                _interaction.UserInteraction(ent, brain.ToolSpot, null);
                return true;

            case CrewletToolAction.Sign:
                if (tool is not { } pen || brain.ToolTarget is not { } paper || brain.KnownOwner is not { } owner)
                    return false;

                if (!TryComp(paper, out PaperComponent? component)
                    || !_interaction.InRangeAndAccessible(ent.Owner, paper)
                    || !_actionBlocker.CanInteract(ent, paper))
                    return false;

                // The font is set on the crewlet before signing, so the signature uses the owner's
                // font for this pen, or the default when there is none.
                var font = _signatureFont.GetFont(owner, pen) ?? DefaultSignatureFont;
                EnsureComp<SignatureFontComponent>(ent).Font = font;

                return _signature.TrySignPaper((paper, component), ent, pen);

            case CrewletToolAction.Activate:
                if (brain.ToolTarget is not { } target)
                    return false;

                _interaction.InteractionActivate(ent, target);
                return true;

            case CrewletToolAction.Vend:
                if (brain.ToolTarget is not { } machine)
                    return false;

                return Vend(ent, machine);

            case CrewletToolAction.Press:
                if (brain.ToolTarget is not { } pressTarget || brain.ToolHabit is not { } pressKey)
                    return false;

                return Press(ent, pressTarget, pressKey);

            case CrewletToolAction.Self:
                if (tool is not { } used)
                    return false;

                return _interaction.UseInHandInteraction(ent, used);

            case CrewletToolAction.Verb:
                if (brain.ToolTarget is not { } verbTarget || brain.ToolHabit is not { } verbKey)
                    return false;

                return RunVerb(ent, verbTarget, verbKey);
        }

        // a piece of work or a tool, held in the hand and used on the target
        if (brain.ToolTarget is not { } handTarget)
            return false;

        Interact(ent, handTarget);
        return true;
    }

    /// Pick the drawing the next floor use will make, as the crayon's drawing state.
    private void PickDrawing(EntityUid crewlet, EntityUid crayon)
    {
        _drawings.Clear();

        foreach (var decal in _proto.EnumeratePrototypes<DecalPrototype>())
        {
            // The list is rebuilt on every call from the decals tagged for crayons.
            if (decal.Tags.Contains(CrayonDecalTag))
                _drawings.Add(decal.ID);
        }

        // With no tagged decals, the crayon keeps its current drawing.
        if (_drawings.Count > 0)
            _ui.RaiseUiMessage(crayon, CrayonUiKey.Key, new CrayonSelectMessage(_random.Pick(_drawings)), crewlet);
    }

    /// Whether a paper still lacks a signature in the crewlet's own name.
    private bool Unsigned(EntityUid crewlet, EntityUid paper)
    {
        if (!TryComp(paper, out PaperComponent? comp))
            return false;

        // The name must be worked out the same way the stamp was written, or an existing signature
        // would not be recognised.
        var name = _idCard.TryFindIdCard(crewlet, out var card) && !string.IsNullOrWhiteSpace(card.Comp.FullName)
            ? card.Comp.FullName
            : Name(crewlet);

        foreach (var stamp in comp.StampedBy)
        {
            if (stamp.StampedName == name)
                return false;
        }

        return true;
    }

    #endregion

    #region Wear

    private void OnOwnerUnequipped(Entity<CrewletOwnerComponent> ent, ref DidUnequipEvent args)
    {
        foreach (var stalker in ent.Comp.Crewlets)
        {
            if (TryComp(stalker, out CrewletBrainComponent? brain)
                && brain.WearSlots.Contains(args.Slot))
            {
                // A later castoff in the same slot replaces the earlier one. Slots the crewlet
                // cannot wear are not recorded.
                brain.OwnerCastoffs[args.Slot] = args.Equipment;
            }
        }
    }

    /// Pick up the best wearable in sight and put it on.
    private void RunDress(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;

        // only with empty hands; the work is putting a single item on a slot
        if (brain.Step == CrewletStep.Start)
        {
            if (HeldItem(ent).HasValue)
            {
                End(ent);
                return;
            }

            if (!Begin(ent, PickWear(ent, now), brain.MeleeRange, now))
                return;
        }

        if (!Reach(ent, now, out var uid))
            return;

        Interact(ent, uid);

        // once the item is in hand, put it on in the chosen slot
        if (_hands.IsHolding(ent.Owner, uid) && brain.WearSlot is { } slot)
            _inventory.TryEquip(ent.Owner, uid, slot, silent: true);

        End(ent);
    }

    /// Find the wearable the most worth taking: most slot fit, nearest among those.
    private EntityUid? PickWear(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        EntityUid? best = null;
        string? slot = null;
        var grade = CrewletWear.None;
        var distance = brain.VisionRadius;

        foreach (var item in brain.Items)
        {
            if (!IsCandidate(ent, item, CrewletPick.Loot, now))
                continue;

            var worn = Wear(ent, item, out var wearSlot);
            var at = DistanceTo(ent, item);

            // A higher grade wins even when it is farther away. A Matching item at 5 beats an Any
            // item at 1. Within the same grade, only a strictly nearer item replaces the current
            // one.
            if (worn == CrewletWear.None || worn < grade || at > brain.VisionRadius)
                continue;

            if (worn == grade && at >= distance)
                continue;

            best = item;
            slot = wearSlot;
            grade = worn;
            distance = at;
        }

        if (best is not { } uid)
            return null;

        if (!InSight(ent, uid))
            return null;

        // the slot the item goes into
        brain.WearSlot = slot;
        return uid;
    }

    /// How well an item ranks for its slot, and the first free slot that fits it.
    private CrewletWear Wear(Entity<CrewletBrainComponent> ent, EntityUid item, out string? slot)
    {
        var brain = ent.Comp;

        // the first free slot that fits decides the rank
        foreach (var candidate in brain.WearSlots)
        {
            // Only the first free slot that fits is ranked. A non-hat slot without a castoff or a
            // match gives None without trying later slots.
            if (!FreeSlot(ent, candidate) || !Fits(ent, item, candidate))
                continue;

            slot = candidate;

            // something the owner took off ranks highest
            if (brain.OwnerCastoffs.TryGetValue(candidate, out var castoff) && castoff == item)
                return CrewletWear.Castoff;

            // the same kind of thing the owner wears there ranks next
            if (brain.KnownOwner is { } owner
                && _inventory.TryGetSlotEntity(owner, candidate, out var worn)
                && PrototypeOf(worn.Value) == PrototypeOf(item))
                return CrewletWear.Matching;

            // Only the hat slot takes any fitting item. Other slots need a castoff or a match.
            return candidate == brain.HatSlot ? CrewletWear.Any : CrewletWear.None;
        }

        slot = null;
        return CrewletWear.None;
    }

    private bool FreeSlot(EntityUid uid, string slot)
    {
        // The slot must exist on the crewlet and be empty.
        return _inventory.HasSlot(uid, slot) && !_inventory.TryGetSlotEntity(uid, slot, out _);
    }

    private bool Fits(EntityUid uid, EntityUid item, string slot)
    {
        return TryComp(item, out ClothingComponent? clothing)
            && _inventory.TryGetSlot(uid, slot, out var definition)
            && (clothing.Slots & definition.SlotFlags) != 0;
    }

    #endregion

    #region Pickpocket

    /// Steal a garment from a disliked person nearby.
    private void RunPickpocket(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;

        switch (brain.Step)
        {
            case CrewletStep.Start:
                // taking a mark empty-handed, not stealing while carrying one
                if (HeldItem(ent).HasValue)
                {
                    End(ent);
                    return;
                }

                // A failed Begin leaves the step unchanged, so later steps do not run.
                Begin(ent, PickMark(ent, now), brain.MeleeRange, now);
                break;

            case CrewletStep.Approach:
            case CrewletStep.Act:
                if (!Reach(ent, now, out var mark))
                    return;

                if (!StartPickpocket(ent, mark))
                {
                    End(ent);
                    return;
                }

                // DoAfterGrace is added so the wait covers the whole pickpocket time with some
                // margin.
                WaitFor(ent, brain.PickpocketTime + DoAfterGrace, now);
                break;

            case CrewletStep.Wait:
                // The Wait step ends only when its time runs out.
                if (now >= brain.StepEnds)
                    End(ent);

                break;
        }
    }

    /// Find the nearest disliked person with something to steal.
    private EntityUid? PickMark(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;

        // Without a reputation, no one is disliked, so there is no mark.
        if (!TryComp(ent, out CrewletReputationComponent? reputation))
            return null;

        EntityUid? best = null;
        string? slot = null;
        var distance = brain.VisionRadius;

        foreach (var person in brain.People)
        {
            if (!TargetReady(brain, person, now) || !Disliked(ent, reputation, person))
                continue;

            if (Stealable(ent, person) is not { } worn)
                continue;

            var at = DistanceTo(ent, person);

            if (at > distance)
                continue;

            best = person;
            slot = worn;
            distance = at;
        }

        if (best is not { } uid)
            return null;

        if (!InSight(ent, uid))
            return null;

        // the slot to steal from
        brain.WearSlot = slot;
        return uid;
    }

    /// A garment on this person the crewlet can take: its own slot free, not blacklisted, and fitting.
    private string? Stealable(Entity<CrewletBrainComponent> ent, EntityUid person)
    {
        foreach (var slot in ent.Comp.WearSlots)
        {
            // The crewlet's own slot must be free, and the person must wear something in that same
            // slot.
            if (!FreeSlot(ent, slot) || !_inventory.TryGetSlotEntity(person, slot, out var worn))
                continue;

            // blacklisted items stay put
            if (_whitelist.IsWhitelistPass(ent.Comp.PickpocketBlacklist, worn.Value))
                continue;

            // Fit is checked against the crewlet's slot definition, not the person's.
            if (Fits(ent, worn.Value, slot))
                return slot;
        }

        return null;
    }

    #endregion
}
