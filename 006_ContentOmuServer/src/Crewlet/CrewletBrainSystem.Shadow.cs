using System;
using Content.Shared.Buckle;
using Content.Shared.Buckle.Components;
using Content.Shared.Stunnable;
using Robust.Shared.Random;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// Shadowing: keeping the owner company by copying their posture close by,
/// taking a free seat near a seated owner, lying down beside a downed one,
/// or sleeping beside a sleeping one.
/// </summary>
public sealed partial class CrewletBrainSystem
{
    /// <summary>Whether to shadow the owner now, picking the seat or the owner as the candidate.</summary>
    private bool WantsShadow(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (!brain.Scanned || !IsReady(brain, CrewletActivity.Shadow, now))
            return false;

        // Sitting targets a free seat, not the owner. Lying and sleeping target the owner, and
        // only while the owner is in sight.
        EntityUid? pick = OwnerPosture(ent) switch
        {
            CrewletPosture.None => null,
            CrewletPosture.Sit => PickSeat(ent, now),
            _ => brain.KnownOwner is { } man && InSight(ent, man) ? man : (EntityUid?) null,
        };
        if (pick is not { } candidate)
            return false;

        brain.Candidate = candidate;
        return true;
    }

    /// <summary>The owner's posture as of now, none meaning one the frame can't keep company with.</summary>
    private CrewletPosture OwnerPosture(Entity<CrewletBrainComponent> ent)
    {
        var brain = ent.Comp;
        // A missing, distant or dead owner gives None, which also ends a shadow already running.
        if (brain.KnownOwner is not { } man
            || brain.OwnerDistance > brain.CatchUpRange
            || !_mobState.IsAlive(man))
        {
            return CrewletPosture.None;
        }

        // Checked in this order, so a sleeping owner who is also down or buckled counts as
        // sleeping.
        if (_sleepingQuery.HasComp(man))
            return CrewletPosture.Sleep;

        // A knockdown that stands back up by itself doesn't count as lying.
        if (TryComp(man, out KnockedDownComponent? knocked) && !knocked.AutoStand)
            return CrewletPosture.Lie;

        return _buckle.IsBuckled(man) ? CrewletPosture.Sit : CrewletPosture.None;
    }

    /// <summary>Walks up to the target, waits a moment, then takes up the owner's posture and keeps it.</summary>
    private void RunShadow(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        var posture = OwnerPosture(ent);
        // The posture is fixed at Start. Once the activity is under way, an owner who changes
        // posture ends it rather than being followed into the new one.
        if (posture == CrewletPosture.None || brain.Step != CrewletStep.Start && posture != brain.Posture)
        {
            End(ent);
            return;
        }

        switch (brain.Step)
        {
            case CrewletStep.Start:
                if (brain.Target is not { } target || !Present(target))
                {
                    Fail(ent, now);
                    return;
                }

                brain.Posture = posture;
                // A seat is approached to melee range so the crewlet can reach it to interact. The
                // owner is approached to FollowCloseRange.
                Approach(ent, target, posture == CrewletPosture.Sit ? brain.MeleeRange : brain.FollowCloseRange, now);
                return;
            case CrewletStep.Approach:
                switch (Move(ent, now))
                {
                    case CrewletMove.Moving: return;
                    case CrewletMove.Arrived:
                        WaitFor(ent, _random.Next(brain.MinShadowDelay, brain.MaxShadowDelay), now);
                        return;
                    default: Fail(ent, now); return;
                }
            case CrewletStep.Wait:
                if (now < brain.StepEnds)
                    return;

                if (!Adopt(ent, posture))
                {
                    Fail(ent, now);
                    return;
                }

                // Held in Act until the posture lapses or the owner's posture changes.
                brain.Step = CrewletStep.Act;
                return;
            case CrewletStep.Act:
                if (!Keeping(ent, posture))
                    Fail(ent, now);
                return;
        }
    }

    /// <summary>The free seat nearest the owner, within follow range and in sight.</summary>
    private EntityUid? PickSeat(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.KnownOwner is not { } man)
            return null;

        EntityUid? best = null;
        // Distance is measured from the owner, starting at FollowRange, so seats farther from the
        // owner than that are never picked.
        var bestDistance = brain.FollowRange;
        foreach (var uid in brain.Seats)
        {
            if (!IsCandidate(ent, uid, CrewletPick.Seat, now))
                continue;

            if (_strapQuery.TryComp(uid, out var strap) && strap.BuckledEntities.Count > 0)
                continue;

            var distance = DistanceTo(man, uid);
            if (distance < bestDistance)
            {
                best = uid;
                bestDistance = distance;
            }
        }

        // Sight is checked only for the nearest seat. If that one is out of sight the result is
        // null, not the next nearest.
        return best is { } seat && InSight(ent, seat) ? seat : null;
    }

    /// <summary>
    /// Takes up the owner's posture: buckles into the target seat, crawls,
    /// or falls asleep.
    /// </summary>
    private bool Adopt(Entity<CrewletBrainComponent> ent, CrewletPosture posture)
    {
        switch (posture)
        {
            case CrewletPosture.Sit:
                if (ent.Comp.Target is { } seat && Present(seat))
                    Interact(ent, seat);
                // The interaction's result is not read. Success is judged by whether the crewlet
                // ends up buckled.
                return _buckle.IsBuckled(ent);
            case CrewletPosture.Lie:
                return _stun.TryCrawling(ent.Owner, true, false, false, false);
            default:
                return _sleeping.TrySleeping(ent.Owner);
        }
    }

    /// <summary>Whether <paramref name="uid"/> still holds the posture: sitting down, lying down, still asleep.</summary>
    private bool Keeping(EntityUid uid, CrewletPosture posture)
        => posture switch
        {
            CrewletPosture.Sit => _buckle.IsBuckled(uid),
            CrewletPosture.Lie => HasComp<KnockedDownComponent>(uid),
            _ => _sleepingQuery.HasComp(uid),
        };

    /// <summary>Take the posture off the frame again: off the seat, up off the floor, awake.</summary>
    private void Rise(Entity<CrewletBrainComponent> ent)
    {
        switch (ent.Comp.Posture)
        {
            case CrewletPosture.Sit:
                _buckle.TryUnbuckle(ent.Owner, ent);
                break;
            case CrewletPosture.Lie:
                // Lying is undone by turning auto stand back on, not by standing at once.
                _stun.SetAutoStand(ent.Owner, true);
                break;
            case CrewletPosture.Sleep:
                _sleeping.TryWaking(ent.Owner);
                break;
        }
    }
}
