using System.Linq;
using System.Reflection;
using Content.Shared.Chemistry.Components.SolutionManager;
using Content.Shared.Clothing.Components;
using Content.Shared.Interaction.Events;
using Content.Shared.Item.ItemToggle.Components;
using Content.Shared.Verbs;
using Content.Shared.Whitelist;
using Content.Velrivo.Maths.FixedPoint;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Player;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Crewlet;

public sealed partial class CrewletBrainSystem : EntitySystem
{
    // An owner's alt-click on something else, judged by the verb it would run.
    private bool OnOwnerAltUse(ICommonSession? session, EntityCoordinates coords, EntityUid uid)
    {
        if (session?.AttachedEntity is not { } actor)
            return false;

        if (uid == actor || !_ownerQuery.TryComp(actor, out var owner))
            return false;

        if (!Watched((actor, owner)) || !Exists(uid))
            return false;

        // Only the first verb in the set's order is judged, the one an alt-click runs. If that one
        // is disabled, nothing is noted, even when a later verb is enabled.
        if (_verbs.GetLocalVerbs(uid, actor, typeof(AlternativeVerb))
            .Min is not { Disabled: false } verb)
            return false;

        Witness((actor, owner), CrewletToolAction.Verb, null, uid, verb: verb);
        // Always false, so the click stays unhandled and the owner's alt-use still goes ahead.
        return false;
    }

    private void OnOwnerPress(BoundUserInterfaceMessageAttempt args)
    {
        if (args.Actor == args.Target || !_ownerQuery.TryComp(args.Actor, out var owner))
            return;

        if (!Watched((args.Actor, owner)))
            return;

        Witness((args.Actor, owner),
            CrewletToolAction.Press,
            null,
            args.Target,
            press: args.Message);
    }

    // Whether any active crewlet of this owner has them in sight.
    private bool Watched(Entity<CrewletOwnerComponent> owner)
    {
        // Only active crewlets count.
        foreach (var uid in owner.Comp.Crewlets)
        {
            if (TryComp<CrewletBrainComponent>(uid, out var brain)
                && brain.Active
                && InSight((uid, brain), owner))
            {
                return true;
            }
        }

        return false;
    }

    // A use in hand is noticed on the contact it makes; running watches on the
    // touched target are marked as handled.
    private void OnOwnerContact(Entity<CrewletOwnerComponent> ent, ref ContactInteractionEvent args)
    {
        var tick = _timing.CurTick;

        // The use in hand is matched to this owner and tick and then cleared, so it is witnessed
        // once. The touched item is both tool and target.
        if (_useInHand.User == ent.Owner && _useInHand.At == tick)
        {
            _useInHand = default;
            Witness(ent, CrewletToolAction.Self, args.Other, args.Other);
        }

        foreach (var uid in ent.Comp.Crewlets)
        {
            if (!TryComp<CrewletBrainComponent>(uid, out var brain))
                continue;

            var watches = brain.Watches;
            for (var i = 0; i < watches.Count; i++)
            {
                var watch = watches[i];
                // Watches from this tick on the touched target become handled. Pending then skips
                // them, so a later Note or Retract in the same tick leaves them alone.
                if (watch.State != CrewletWatchState.Running || watch.Tick != tick || watch.Target != args.Other)
                    continue;

                watch.Handled = true;
                // A tool that still exists but has left the owner's hands keeps no form.
                if (Released(watch))
                    watch.Form = null;

                watches[i] = watch;
            }
        }
    }

    // An owner's action, noticed by each active crewlet that can see it. An owner that is
    // itself a crewlet, or a target without a prototype, teaches nothing.
    private void Witness(
        Entity<CrewletOwnerComponent> owner,
        CrewletToolAction action,
        EntityUid? tool,
        EntityUid target,
        Verb? verb = null,
        EntityUid? ability = null,
        BoundUserInterfaceMessage? press = null)
    {
        if (_crewletQuery.HasComp(owner) || PrototypeOf(target) == null)
            return;

        var verbType = verb?.GetType().Name ?? press?.GetType().Name;
        var verbName = verb == null ? Payload(press) : VerbName(verb);
        var form = tool is { } unit ? PrototypeOf(unit) : null;

        // The latest creation tick of the target and the tool.
        var made = MetaData(target).CreationTick;
        if (tool is { } used && MetaData(used).CreationTick > made)
            made = MetaData(used).CreationTick;

        var gameTime = _timing.CurTime;
        var tick = _timing.CurTick;
        foreach (var uid in owner.Comp.Crewlets)
        {
            if (!TryComp<CrewletBrainComponent>(uid, out var brain) || !brain.Active)
                continue;

            var embodied = (uid, brain);
            if (!InSight(embodied, owner))
            {
                // A crewlet that cannot use this action also drops its pending watch on the target
                // from this tick, so the later action in the tick wins.
                Retract(brain, tick, target);
                continue;
            }

            // A configured tool use is taught, not kept as a habit.
            if (action == CrewletToolAction.Use
                && tool is { } item
                && Teach(brain, item, target))
            {
                Retract(brain, tick, target);
                continue;
            }

            if (!TryHabit(embodied, action, tool, target, verbType, verbName, ability, out var key))
            {
                Retract(brain, tick, target);
                continue;
            }

            // Verbs, spells and presses always pass. Plain uses pass only on expendable targets.
            // Only verbs can be risky, at RiskyImpact or above.
            var expendable = verb != null || ability != null || press != null || _whitelist.IsWhitelistPass(brain.ExpendableTargets, target);
            var risky = verb != null && verb.Impact >= brain.RiskyImpact;

            var facts = Facts(embodied, target);
            // A Self action's tool is its own target, so no tool state is kept.
            var toolState = tool is { } worn && action != CrewletToolAction.Self ? ToolState(brain, worn) : default;

            Note(brain, new CrewletWatch(key, owner, target, expendable, risky, facts, tick, gameTime, toolState, form, tool, made) { Press = press });
        }
    }

    // Every public value a pressed message declares, joined into one line.
    private static string? Payload(BoundUserInterfaceMessage? press)
    {
        if (press == null)
            return null;

        var type = press.GetType();
        // DeclaredOnly leaves out members inherited from the base message. Fields come before
        // properties, and null values join as empty text. Example: a field 3 and a property "on"
        // give "3 on".
        var fields = type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public)
            .Select(field => field.GetValue(press));
        var properties = type.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public)
            .Select(property => property.GetValue(press));

        return string.Join(" ", fields.Concat(properties));
    }

    // Whether a watched press was sent by the owner itself.
    private static bool Sent(CrewletWatch watch)
    {
        // True when the watch has no press at all.
        return watch.Press is not { } press || press.Actor == watch.Owner;
    }

    // The tool still exists but is no longer in the owner's hands.
    private bool Released(CrewletWatch watch)
    {
        // A deleted or terminating tool does not count as released.
        return watch.Tool is { } tool && !TerminatingOrDeleted(tool) && !_hands.IsHolding(watch.Owner, tool);
    }

    // Whether the tool is switched on, and how much of each form reagent its solutions hold.
    private CrewletToolState ToolState(CrewletBrainComponent brain, EntityUid tool)
    {
        var active = TryComp<ItemToggleComponent>(tool, out var toggle) && toggle.Activated;

        if (!TryComp<SolutionContainerManagerComponent>(tool, out var manager))
            return new CrewletToolState(active, null);

        List<CrewletToolReagent>? reagents = null;
        foreach (var (name, solution) in _solutions.EnumerateSolutions((tool, manager)))
        {
            // Unnamed solutions are skipped, because a reagent is recorded by solution name.
            if (name == null)
                continue;

            foreach (var reagent in brain.FormReagents)
            {
                var quantity = solution.Comp.Solution.GetTotalPrototypeQuantity(reagent);
                // Only positive amounts are kept. With none, the list stays null.
                if (quantity <= FixedPoint2.Zero)
                    continue;

                (reagents ??= []).Add(new CrewletToolReagent(name, reagent, quantity));
            }
        }

        return new CrewletToolState(active, reagents);
    }

    // Only what the kept habit needs: a solution, a reagent, and no more than what this observation saw.
    private static CrewletToolState Common(CrewletToolState kept, CrewletToolState seen)
    {
        // The tool must be on in both. Reagents are kept only where solution and reagent both
        // match, at the smaller amount. Example: kept 10, seen 4, keeps 4. With no match the list
        // is null.
        var active = kept.Active && seen.Active;
        if (kept.Reagents == null || seen.Reagents == null)
            return new CrewletToolState(active, null);

        List<CrewletToolReagent>? reagents = null;
        foreach (var needed in kept.Reagents)
        {
            foreach (var held in seen.Reagents)
            {
                if (held.Solution != needed.Solution || held.Reagent != needed.Reagent)
                    continue;

                (reagents ??= []).Add(needed with { Quantity = FixedPoint2.Min(needed.Quantity, held.Quantity) });
            }
        }

        return new CrewletToolState(active, reagents);
    }

    // Whether tool and target match a configured tool use; taught ones are remembered.
    private bool Teach(CrewletBrainComponent brain, EntityUid tool, EntityUid target)
    {
        var taught = false;
        for (var i = 0; i < brain.ToolUses.Count; i++)
        {
            var use = brain.ToolUses[i];
            if (!_whitelist.IsWhitelistPass(use.Tool, tool) || !_whitelist.IsWhitelistPass(use.Target, target))
                continue;

            // Any match teaches, even one not marked Taught, which only decides whether its index
            // is remembered.
            taught = true;
            if (use.Taught)
                brain.TaughtUses.Add(i);
        }

        return taught;
    }

    private static void Note(CrewletBrainComponent brain, CrewletWatch watch)
    {
        var watches = brain.Watches;
        // Only the last watch is checked, since this tick's watches are appended last.
        if (watches.Count > 0 && Pending(watches[^1], watch.Tick, watch.Target))
        {
            // Two actions on the same target in one tick: the later one counts.
            watches[^1] = watch;
            return;
        }

        // Already watching this habit on this target.
        foreach (var other in watches)
        {
            // A duplicate keeps the older watch and its observation.
            if (other.Key == watch.Key && other.Target == watch.Target)
                return;
        }

        // At capacity the oldest watch is evicted.
        if (watches.Count >= brain.MaxWatches)
            watches.RemoveAt(0);

        watches.Add(watch);
    }

    // Drops a watch still pending from this same tick and target.
    private static void Retract(CrewletBrainComponent brain, GameTick tick, EntityUid target)
    {
        var watches = brain.Watches;
        if (watches.Count > 0 && Pending(watches[^1], tick, target))
            watches.RemoveAt(watches.Count - 1);
    }

    private static bool Pending(CrewletWatch watch, GameTick tick, EntityUid target)
    {
        return watch.State == CrewletWatchState.Running && !watch.Handled
               && watch.Tick == tick && watch.Target == target;
    }

    // The habit key for an observed action, naming the spell and the tool or tool group used.
    private bool TryHabit(
        Entity<CrewletBrainComponent> ent,
        CrewletToolAction action,
        EntityUid? tool,
        EntityUid target,
        string? verbType,
        string? verb,
        EntityUid? ability,
        out CrewletHabitKey key)
    {
        key = default;

        var seen = new CrewletHabitKey(action, null, null, verbType, verb);

        if (ability is { } cast)
        {
            // Only a spell the crewlet can learn.
            if (PrototypeOf(cast) is not { } spell || !Learnable(ent, cast, spell))
                return false;

            seen = seen with { Ability = spell };
        }

        if (tool is { } used)
        {
            // A virtual item only fills a hand; it is no tool.
            if (_virtualItemQuery.HasComp(used) || PrototypeOf(used) is not { } item)
                return false;

            if (!HabitTool(ent.Comp, action, used))
                return false;

            // Only some tools are used on living things.
            if (action == CrewletToolAction.Use
                && _mobStateQuery.HasComp(target)
                && !_whitelist.IsWhitelistPass(ent.Comp.PersonTools, used))
            {
                return false;
            }

            var group = GroupOf(ent.Comp.ToolGroups, used);
            seen = group != null ? seen with { ToolGroup = group } : seen with { Tool = item };
        }

        return TryHabitKey(ent, seen, target, out key);
    }

    private bool HabitTool(CrewletBrainComponent brain, CrewletToolAction action, EntityUid tool)
    {
        if (_whitelist.IsWhitelistPass(brain.HabitToolBlacklist, tool))
            return false;

        // Self uses also exclude hand-use blacklisted tools, horns and quick-equip clothing.
        return action != CrewletToolAction.Self
               || (!_whitelist.IsWhitelistPass(brain.HandUseBlacklist, tool)
                   && !IsHorn(brain, tool)
                   && (!TryComp<ClothingComponent>(tool, out var clothing) || !clothing.QuickEquip));
    }

    // Things a bare hand touches that teach nothing.
    private bool InnateTouch(EntityUid target)
    {
        return _strapQuery.HasComp(target)
               || (_popupQuery.HasComp(target) && (_mobStateQuery.HasComp(target) || _wallMountQuery.HasComp(target)));
    }

    // Names the target end of a habit: a single prototype or a habit group.
    private bool TryHabitKey(Entity<CrewletBrainComponent> ent, CrewletHabitKey seen, EntityUid target, out CrewletHabitKey key)
    {
        key = default;
        var brain = ent.Comp;

        // These name no target, so the habit needs something in hand.
        if (seen.Action is CrewletToolAction.Floor or CrewletToolAction.Self)
        {
            key = seen;
            return Equipped(key);
        }

        if (target == ent.Owner || _crewletQuery.HasComp(target)
            || _container.IsEntityInContainer(target)
            || PrototypeOf(target) is not { } targetProto
            || _whitelist.IsWhitelistPass(brain.HabitToolBlacklist, target)
            || (seen.Action == CrewletToolAction.Hand && InnateTouch(target)))
        {
            return false;
        }

        if (seen.Action is CrewletToolAction.Use or CrewletToolAction.Cast)
        {
            if (!Equipped(seen))
                return false;

            // On a person the key keeps no target, so it fits any person.
            if (_mobStateQuery.HasComp(target))
            {
                // On living things, only people.
                if (!_humanoidQuery.HasComp(target))
                    return false;

                key = seen;
            }
            else
            {
                if (_whitelist.IsWhitelistPass(brain.TargetBlacklist, target))
                    return false;

                var group = GroupOf(brain.HabitGroups, target);
                key = seen with { Target = group == null ? targetProto : null, Group = group };
            }
        }
        else if (seen.Action == CrewletToolAction.Press)
        {
            if (seen.VerbType is not { } pressed
                || !brain.UiMessages.Contains(pressed)
                || _mobStateQuery.HasComp(target)
                || _whitelist.IsWhitelistPass(brain.TargetBlacklist, target))
            {
                return false;
            }

            var pressGroup = GroupOf(brain.HabitGroups, target);
            key = seen with { Target = pressGroup == null ? targetProto : null, Group = pressGroup };
        }
        else if (seen.Action == CrewletToolAction.Verb)
        {
            if (seen.VerbType is not { } verbKind || !brain.VerbTypes.Contains(verbKind))
                return false;

            var onMob = _mobStateQuery.HasComp(target);
            if (!onMob && _whitelist.IsWhitelistPass(brain.TargetBlacklist, target))
                return false;

            // A verb on a person is one habit whoever the person is.
            var onPerson = onMob && _humanoidQuery.HasComp(target);
            // A verb on a non-humanoid mob still names its prototype.
            key = seen with { Target = onPerson ? null : targetProto, Group = null };
        }
        else if (_mobStateQuery.HasComp(target))
        {
            if (seen.Action != CrewletToolAction.Hand)
                return false;

            // Hand habits on people name no target. Non-humanoid mobs keep their prototype.
            key = seen with { Target = _humanoidQuery.HasComp(target) ? null : targetProto };
        }
        else
        {
            // A bare hand on an item teaches nothing.
            if (seen.Action == CrewletToolAction.Hand && _itemQuery.HasComp(target))
                return false;

            if (_vendingQuery.HasComp(target))
            {
                // Any vending machine gives one Vend key, dropping tool, verb and target.
                key = new CrewletHabitKey(CrewletToolAction.Vend);
            }
            else
            {
                if (_whitelist.IsWhitelistPass(brain.InterfaceTargets, target)
                    || _whitelist.IsWhitelistPass(brain.TargetBlacklist, target)
                    || _whitelist.IsWhitelistPass(brain.ActivateBlacklist, target))
                {
                    return false;
                }

                var group = GroupOf(brain.HabitGroups, target);
                // Rebuilt from the action alone, so tool and verb names are dropped.
                key = new CrewletHabitKey(seen.Action, null, group == null ? targetProto : null, null, null, group);
            }
        }

        return true;
    }

    private string? GroupOf(Dictionary<string, EntityWhitelist> groups, EntityUid uid)
    {
        // The first matching group in the dictionary's order wins.
        foreach (var (name, whitelist) in groups)
        {
            if (_whitelist.IsWhitelistPass(whitelist, uid))
                return name;
        }

        return null;
    }

    // Whether a kept habit applies to this entity: the target matches, the facts differ only
    // where the habit allows it, the entity names the same key, and the habit can be used now.
    private bool HabitFits(Entity<CrewletBrainComponent> ent, CrewletHabit habit, EntityUid uid)
    {
        var natural = habit.Key;

        // A Floor habit names no target, so it never fits an entity. A key with no target and no
        // group, on these actions, means any person.
        var fits = natural.Action switch
        {
            CrewletToolAction.Vend => _vendingQuery.HasComp(uid),
            CrewletToolAction.Floor => false,
            _ when natural.Group != null => GroupOf(ent.Comp.HabitGroups, uid) == natural.Group,
            CrewletToolAction.Use or CrewletToolAction.Hand or CrewletToolAction.Verb or CrewletToolAction.Cast
                when natural.Target == null => _humanoidQuery.HasComp(uid),
            _ => PrototypeOf(uid) == natural.Target
        };

        // A Vend habit is re-derived as an Activate; the last branch of TryHabitKey turns that
        // back into Vend on a vending target.
        var lookupAction = natural.Action == CrewletToolAction.Vend
            ? CrewletToolAction.Activate
            : natural.Action;

        // The owner may be liked or disliked without changing the habit.
        var varied = ent.Comp.KnownOwner == uid
            ? habit.Varied | CrewletFacts.Liked | CrewletFacts.Disliked | CrewletFacts.Owner
            : habit.Varied;

        // The habit fits only if the key derived from this entity now equals the kept key. A
        // target that has since changed group or joined a blacklist no longer fits.
        return fits
            && ((Facts(ent, uid) ^ habit.Facts) & ~varied) == 0
            && TryHabitKey(ent, natural with { Action = lookupAction }, uid, out var derived)
            && derived == natural
            && HabitUsable(ent, natural, uid);
    }

    private bool HabitUsable(Entity<CrewletBrainComponent> ent, CrewletHabitKey key, EntityUid uid)
    {
        return key.Action switch
        {
            CrewletToolAction.Vend => CanVend(uid) && Authorized(ent, uid),
            CrewletToolAction.Hand or CrewletToolAction.Activate => _mobStateQuery.HasComp(uid) || Authorized(ent, uid),
            CrewletToolAction.Press => ent.Comp.Presses.ContainsKey(key) && Authorized(ent, uid),
            CrewletToolAction.Verb => Tooled(key)
                || (FindVerb(ent, uid, key, true) is { } verb && (!verb.Disabled || _mobStateQuery.HasComp(uid))),
            CrewletToolAction.Cast when key.Ability is { } spell => CastReady(ent.Comp, spell),
            CrewletToolAction.Cast => false,
            _ => true
        };
    }

    // Whether the habit names a tool or a tool group.
    private static bool Tooled(CrewletHabitKey key)
    {
        return key.Tool != null || key.ToolGroup != null;
    }

    // Whether the habit needs anything in the hand — and so whether it may be used bare.
    private static bool Equipped(CrewletHabitKey key)
    {
        return Tooled(key) || key.Ability != null;
    }

    // Activations, and hand habits on a named target or group.
    private static bool Chore(CrewletHabitKey key)
    {
        // Hand habits on people name neither target nor group, so they are no chore.
        return key.Action == CrewletToolAction.Activate
               || (key.Action == CrewletToolAction.Hand && (key.Target != null || key.Group != null));
    }
}
