/*
 * Lets a crewlet react when its owner is hurt, and lets it take a worn item off a victim.
 * OnOwnerDamaged records reputation against the source of the damage and sets a worry deadline on
 * each crewlet's brain. WantsWorry uses up that deadline once and makes the owner the candidate.
 * RunWorry then moves the brain's Step from Start through Approach/Act, Escort and Wait, with
 * Reach, Move, Interact and WaitFor doing each step. Pickpocketing runs in two stages:
 * StartPickpocket starts a do-after, and OnPickpocketDoAfter checks the slot again before moving
 * the item.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Content.Velrivo.Maths.FixedPoint;
using Content.Omu.Shared.Crewlet;
using Content.Server.Chat.Systems;
using Content.Server.Emoting.Systems;
using Content.Shared.Chat;
using Content.Shared.Damage;
using Content.Shared.Damage.Systems;
using Content.Shared.Hands.Components;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Humanoid;
using Content.Shared.Inventory;
using Content.Shared.Item;
using Content.Shared.Mobs.Systems;
using Content.Shared.Popups;
using Content.Shared.Stunnable;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Localization;
using Robust.Shared.Map;
using Robust.Shared.Prototypes;
using Robust.Shared.Timing;
using Robust.Shared.Utility;

namespace Content.Omu.Server.Crewlet;

public sealed partial class CrewletBrainSystem : EntitySystem
{
    private static readonly TimeSpan AlternativeWait = TimeSpan.FromSeconds(1);
    private static readonly TimeSpan DoAfterGrace = TimeSpan.FromSeconds(0.5);
    /// <summary>
    /// Offsets in radians that start straight ahead and move outward, switching sides each time,
    /// with a half turn (pi) last.
    /// </summary>
    private static readonly float[] RefugeAngles = { 0f, 0.5f, -0.5f, 1f, -1f, 1.5f, -1.5f, 2f, -2f, 2.5f, -2.5f, MathF.PI };

    private bool StartPickpocket(Entity<CrewletBrainComponent> ent, EntityUid victim)
    {
        // Nothing starts if the brain has no WearSlot or the victim wears nothing in that slot.
        var slot = ent.Comp.WearSlot;
        if (slot == null || !_inventory.TryGetSlotEntity(victim, slot, out var pilfered))
            return false;

        // The worn item is passed as the used entity so the completion handler can check that the
        // same item is still in the slot.
        var doAfter = new Content.Shared.DoAfter.DoAfterArgs(EntityManager, ent, ent.Comp.PickpocketTime,
            new CrewletPickpocketDoAfterEvent(), ent, victim, pilfered)
        {
            BreakOnMove = true,
            BreakOnDamage = true,
            NeedHand = true,
            DistanceThreshold = ent.Comp.InteractRange,
        };
        // On success the do-after id is written straight into ActivityDoAfter through the out
        // argument.
        if (!_doAfter.TryStartDoAfter(doAfter, out ent.Comp.ActivityDoAfter))
            return false;

        // Only the victim is shown the popup, since it is both the anchor and the recipient.
        _popup.PopupEntity(
            Loc.GetString(ent.Comp.PickpocketText, ("crewlet", ent.Owner), ("item", pilfered.Value)),
            victim,
            victim,
            PopupType.SmallCaution);
        return true;
    }

    /// <summary>
    /// Remove what is worn by the victim - slot and item are checked again now - take it in hand,
    /// and then wear it in the same slot.
    /// </summary>
    private void OnPickpocketDoAfter(
        Entity<CrewletBrainComponent> ent,
        ref CrewletPickpocketDoAfterEvent args)
    {
        // Cleared before any check, so a cancelled or failed do-after also frees the crewlet's
        // activity.
        ent.Comp.ActivityDoAfter = null;
        // If the victim has swapped or removed the item since the do-after began, worn no longer
        // equals used and nothing happens.
        if (args.Handled ||
            args.Cancelled ||
            args.Target is not { } target ||
            args.Used is not { } used ||
            ent.Comp.WearSlot is not { } slot ||
            !_inventory.TryGetSlotEntity(target, slot, out var worn) ||
            worn != used)
            return;

        // The event is marked handled before the moves are tried, so a later failure still
        // consumes it.
        args.Handled = true;
        // If the unequip or the pickup fails, the crewlet never tries to wear the item.
        if (!_inventory.TryUnequip(ent.Owner, target, slot) || !_hands.TryPickupAnyHand(ent.Owner, used))
            return;

        _inventory.TryEquip(ent.Owner, used, slot);
    }

    private readonly HashSet<Entity<ItemComponent>> _fetchable = new();
    private readonly HashSet<EntityUid> _near = new();
    private readonly HashSet<Entity<HumanoidAppearanceComponent>> _earshot = new();
    private readonly List<CrewletToolChoice> _toolChoices = new();
    private readonly List<string> _drawings = new();

    private void OnOwnerDamaged(Entity<CrewletOwnerComponent> ent, ref DamageChangedEvent args)
    {
        // Healing and damage changes without a delta are ignored.
        if (!args.DamageIncreased || args.DamageDelta is not { } delta)
            return;

        // Only positive entries are added up: a delta of Brute 10 and Heat -3 gives an amount of
        // 10.
        var amount = 0f;
        foreach (var value in delta.DamageDict.Values)
        {
            if (value > FixedPoint2.Zero)
                amount += value.Float();
        }
        var now = _timing.CurTime;
        // Crewlets listed on the owner that have no brain component are skipped.
        foreach (var crewlet in ent.Comp.Crewlets)
        {
            if (TryComp(crewlet, out CrewletBrainComponent? brain))
            {
                // Reputation is changed only when the damage has a known origin and this crewlet
                // can see the owner.
                if (args.Origin is { } origin && InSight((crewlet, brain), ent.Owner))
                    _reputation.OwnerHurt((crewlet, null), ent.Owner, origin, amount);

                // Requires strictly more than the threshold: with WorryDamage 5, a hit of 5 does
                // nothing. Each later qualifying hit moves the deadline forward again.
                if (brain.Active && amount > brain.WorryDamage)
                    brain.WorryUntil = now + brain.WorryMemory;
            }
        }
    }

    /// <summary>
    /// While the owner's recent hurt is still remembered and they are alive, the crewlet drops what it
    /// is up to and goes to them - but only once per hurt.
    /// </summary>
    private bool WantsWorry(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        // A passed deadline, an unknown or dead owner, or the worry activity not being ready all
        // leave the deadline as it is.
        if (now >= brain.WorryUntil ||
            brain.KnownOwner is not { } owner ||
            _mobState.IsDead(owner) ||
            !IsReady(brain, CrewletActivity.Worry, now))
            return false;

        // Zeroing the deadline is what limits worry to once per hurt; only a new qualifying hit
        // sets it again.
        brain.WorryUntil = TimeSpan.Zero;
        brain.Candidate = owner;
        return true;
    }

    private record struct CrewletToolChoice(
        CrewletToolAction Action,
        float Weight,
        EntityUid First,
        EntityUid? Target,
        EntityCoordinates Spot,
        CrewletHabitKey? Habit);

    private void RunWorry(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        // If the owner is unknown or no longer present, the worry ends at any step.
        if (brain.KnownOwner is not { } owner || !Present(owner))
        {
            End(ent);
            return;
        }

        switch (brain.Step)
        {
            case CrewletStep.Start:
                _chat.TryEmoteWithChat(
                    ent.Owner,
                    brain.WorryEmote,
                    ignoreActionBlocker: false,
                    forceEmote: true);
                // Let go of whatever is held first.
                if (HeldItem(ent.Owner) != null)
                    _hands.TryDrop(ent.Owner);

                // A learned tool habit comes before going over to the owner.
                if (HeldItem(ent.Owner) == null && WorryTool(ent, now) is { } tool)
                    Begin(ent, tool, brain.MeleeRange, now);
                else
                    Approach(ent, owner, brain.MeleeRange, now);
                return;
            case CrewletStep.Approach:
            case CrewletStep.Act:
                // Until Reach reports an arrival with its subject, this step just returns and
                // waits for the next tick.
                if (!Reach(ent, now, out var subject))
                    return;

                // Having reached the owner directly, the crewlet interacts with them only if its
                // hands are empty, then rests for HugRest.
                if (subject == owner)
                {
                    if (HeldItem(ent.Owner) == null)
                        Interact(ent, owner);
                    WaitFor(ent, brain.HugRest, now);
                    return;
                }

                // Otherwise the subject is the tool, and interacting with it is expected to pick
                // it up.
                Interact(ent, subject);
                if (!_hands.IsHolding(ent.Owner, subject))
                {
                    End(ent);
                    return;
                }

                // Picked up: bring it back to the owner.
                SetCourse(ent, new EntityCoordinates(owner, Vector2.Zero), brain.MeleeRange, brain.MoveTimeout, now, CrewletStep.Escort);
                return;
            case CrewletStep.Escort: // going back to the owner
                // Only Arrived falls through to using the tool.
                switch (Move(ent, now))
                {
                    case CrewletMove.Moving:
                        return;
                    case CrewletMove.Failed:
                    case CrewletMove.TimedOut:
                        End(ent);
                        return;
                }

                // Back by the owner - use the tool on them and wait out the do-after it starts.
                var nextDoAfter = NextDoAfter(ent.Owner);
                Interact(ent, owner);
                WaitFor(ent, DoAfterWait(ent.Owner, nextDoAfter), now);
                return;
            case CrewletStep.Wait: // still there when the motion plays out
                // Ends once the wait set by WaitFor has passed.
                if (now >= brain.StepEnds)
                    End(ent);
                return;
        }
    }

    /// <summary>
    /// The first tool this crewlet has learned to use with no set target or group, in habit order,
    /// that can be found.
    /// </summary>
    private EntityUid? WorryTool(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        // Habits are checked in list order and the first that yields a tool wins; habits with a
        // set target or group are skipped.
        foreach (var habit in ent.Comp.Habits)
        {
            if (!habit.Learned || habit.Key is not { Action: CrewletToolAction.Use, Target: null, Group: null })
                continue;

            if (FindTool(ent, null, habit, now) is { } tool)
                return tool;
        }

        return null;
    }

    /// <summary>
    /// Move results; RunWorry's Escort step waits on Moving, ends on Failed or TimedOut, and goes
    /// on only after Arrived.
    /// </summary>
    private enum CrewletMove : byte
    {
        Moving,
        Arrived,
        Failed,
        TimedOut,
    }

    private enum CrewletPick : byte
    {
        Sleeper,
        Animal,
        Prey,
        Loot,
        Table,
        Window,
        Seat,
        Horn,
        Puddle,
        Food,
        Anomaly,
        Playmate,
    }

    private enum CrewletWear : byte
    {
        None,
        Any,
        Matching,
        Castoff,
    }
}
