/*
 * Handles the crewlet's bond with its owner, and also refreshes what it perceives nearby.
 * TrackOwner refreshes the owner, the cryostorage orphan timer, the cached owner distance and the
 * time the crewlet first got apart from the owner. The Wants* predicates read those cached fields
 * to decide whether recall, catch-up, follow, mourn, deliver or greet may start. The Run* methods
 * then step each activity through Start, Approach and Wait using the shared Approach, Move,
 * WaitFor, End and Fail helpers. Perceive rescans on an interval and sorts nearby entities into
 * lists on the brain, then tracks who newly arrived. Owner emotes are queued on watching crewlets
 * and replayed later, which also fills the memory that mimicking draws from.
 */
using System.Numerics;
using Content.Omu.Shared.Crewlet;
using Content.Shared.Anomaly.Components;
using Content.Shared.Bed.Cryostorage;
using Content.Shared.Chat;
using Content.Shared.Contraband;
using Content.Shared.CriminalRecords;
using Content.Shared.Damage;
using Content.Shared.Dataset;
using Content.Shared.Ensnaring.Components;
using Content.Shared.Foldable;
using Content.Shared.Hands.Components;
using Content.Shared.Interaction.Events;
using Content.Shared.Mind;
using Content.Shared.Mind.Components;
using Content.Shared.Movement.Pulling.Components;
using Content.Shared.Popups;
using Content.Shared.Storage;
using Content.Shared.Storage.Components;
using Content.Shared.Wall;
using Robust.Shared.Map;
using Robust.Shared.Physics.Components;

namespace Content.Omu.Server.Crewlet;

public sealed partial class CrewletBrainSystem : EntitySystem
{
    /// <summary>
    /// Updates the owner-related state on the brain. OwnerDistance is set to infinity when there is
    /// no owner, and the Wants* checks read infinity as "no reachable owner".
    /// </summary>
    private void TrackOwner(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;

        EntityUid? owner = null;
        // An owner that fails Present is treated as gone, so owner stays null.
        if (_crewletQuery.TryComp(ent, out var crewlet) && Present(crewlet.CrewletOwner))
            owner = crewlet.CrewletOwner;

        if (crewlet != null && owner is { } resolved
                            && HasComp<CryostorageContainedComponent>(resolved))
        {
            // The ??= keeps the first moment the owner was seen in cryostorage, so the wait
            // carries across calls instead of restarting.
            brain.OwnerCryoSince ??= now;

            // Example: with a CryoOrphanTime of 10 minutes and the owner entering cryo at 5:00,
            // ownership is dropped on the first call at or after 5:10.
            if (now - brain.OwnerCryoSince.Value >= brain.CryoOrphanTime)
            {
                brain.OwnerCryoSince = null;
                // Ownership is cleared on the crewlet component, and the local owner is nulled so
                // the rest of this call treats the crewlet as ownerless.
                _crewlet.SetOwner((ent.Owner, crewlet), null);
                owner = null;
            }
        }
        else
        {
            // Any call where the owner is not in cryostorage resets the timer, so leaving even
            // briefly restarts the full wait.
            brain.OwnerCryoSince = null;
        }

        // This also runs when the owner changes to or from null.
        if (owner != brain.KnownOwner)
        {
            // A pending gift meant for the previous owner is cancelled, while gifts meant for
            // other people are kept.
            if (brain.GiftRecipient == brain.KnownOwner)
                brain.GiftRecipient = null;

            brain.KnownOwner = owner;
            brain.ApartSince = null;
            brain.Greeted = false;

            // Activities that target the owner are ended so they do not keep chasing the old one.
            if (FollowsOwner(brain.Activity))
                End(ent);
        }

        brain.OwnerDistance = owner is { } distant
            ? DistanceTo(ent, distant)
            : float.PositiveInfinity;

        if (float.IsPositiveInfinity(brain.OwnerDistance) || brain.OwnerDistance <= brain.CatchUpRange)
        {
            brain.ApartSince = null;
            return;
        }

        brain.ApartSince ??= now;
    }

    /// <summary>
    /// Lists the activities tied to the current owner. TrackOwner ends any of these when the owner
    /// changes.
    /// </summary>
    private static bool FollowsOwner(CrewletActivity activity)
    {
        return activity switch
        {
            CrewletActivity.Recall or CrewletActivity.CatchUp or CrewletActivity.Mourn
                or CrewletActivity.Deliver or CrewletActivity.Greet or CrewletActivity.Honk
                or CrewletActivity.Follow or CrewletActivity.Wander => true,
            _ => false
        };
    }

    /// <summary>
    /// Recall needs the crewlet to have stayed beyond catch-up range for ApartTime. Example: with
    /// ApartSince at 12:00 and an ApartTime of 30s, recall becomes eligible from 12:00:30 once the
    /// Recall cooldown is ready.
    /// </summary>
    private bool WantsRecall(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        return ent.Comp.ApartSince is { } since && now - since >= ent.Comp.ApartTime
               && IsReady(ent.Comp, CrewletActivity.Recall, now);
    }

    private bool WantsCatchUp(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var distance = ent.Comp.OwnerDistance;
        return distance > ent.Comp.CatchUpRange && !float.IsPositiveInfinity(distance)
                                                && IsReady(ent.Comp, CrewletActivity.CatchUp, now);
    }

    /// <summary>
    /// A summons tightens the trigger to FollowCloseRange until the crewlet first gets that close.
    /// Example: with FollowCloseRange 1.5, FollowRange 5 and a distance of 3, a summoned crewlet
    /// follows but an unsummoned one does not.
    /// </summary>
    private bool WantsFollow(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var distance = ent.Comp.OwnerDistance;
        if (distance <= ent.Comp.FollowCloseRange)
            ent.Comp.Summoned = false;

        var range = ent.Comp.Summoned ? ent.Comp.FollowCloseRange : ent.Comp.FollowRange;
        return distance > range && !float.IsPositiveInfinity(distance)
                                && IsReady(ent.Comp, CrewletActivity.Follow, now);
    }

    private bool WantsMourn(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        return ent.Comp.KnownOwner is { } owner && _mobState.IsDead(owner)
                                                && !float.IsPositiveInfinity(ent.Comp.OwnerDistance)
                                                && IsReady(ent.Comp, CrewletActivity.Mourn, now);
    }

    private bool WantsDeliver(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        // Honking and tinkering are excluded so an item held for them is not handed away.
        return ent.Comp.Activity != CrewletActivity.Honk
               && !Tinkering(ent.Comp.Activity)
               && HeldItem(ent) != null
               && IsReady(ent.Comp, CrewletActivity.Deliver, now);
    }

    private bool WantsGreet(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        // TrackOwner resets Greeted on an owner change, so each new owner gets one greeting.
        return !ent.Comp.Greeted
               && ent.Comp.KnownOwner is { } owner && _mobState.IsAlive(owner)
               && !float.IsPositiveInfinity(ent.Comp.OwnerDistance)
               && IsReady(ent.Comp, CrewletActivity.Greet, now);
    }

    /// <summary>
    /// The Start step sets a course to FollowCloseRange, and later calls poll Move. A failed move
    /// goes through Fail, and any other non-moving result ends the activity.
    /// </summary>
    private void RunFollow(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        if (ent.Comp.KnownOwner is not { } owner)
        {
            End(ent);
            return;
        }

        if (ent.Comp.Step == CrewletStep.Start)
            Approach(ent, owner, ent.Comp.FollowCloseRange, now);

        switch (Move(ent, now))
        {
            case CrewletMove.Moving:
                return;
            case CrewletMove.Failed:
                Fail(ent, now);
                return;
            default:
                End(ent);
                return;
        }
    }

    /// <summary>
    /// The Start step announces the recall, spawns portal effects at both ends, warns the owner and
    /// then waits RecallDelay.
    /// </summary>
    private void RunRecall(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.KnownOwner is not { } owner)
        {
            End(ent);
            return;
        }

        if (brain.Step == CrewletStep.Start)
        {
            Say(ent, Loc.GetString(brain.RecallLine, ("name", CrewletSystem.GetShortName(Name(owner)))));
            SpawnAtPosition(brain.PortalEffect, Transform(ent).Coordinates);

            var coordinates = ToGridCoordinates(_transform.GetMapCoordinates(owner));
            SpawnAtPosition(brain.PortalEffect, coordinates);
            _popup.PopupEntity(Loc.GetString(brain.DreadText), owner, owner, PopupType.MediumCaution);
            // Destination is fixed here, so an owner who moves during the delay does not change
            // where the crewlet lands.
            brain.Destination = coordinates;
            WaitFor(ent, brain.RecallDelay, now);
            return;
        }

        if (now < brain.StepEnds)
            return;

        // The teleport is skipped while the crewlet is inside a container or the stored
        // coordinates are invalid. ApartSince is still cleared and the activity still ends.
        if (!_container.IsEntityInContainer(ent) && brain.Destination.IsValid(EntityManager))
        {
            SpawnAtPosition(brain.PortalGulpEffect, Transform(ent).Coordinates);
            _transform.SetCoordinates(ent.Owner, brain.Destination);
            // After SetCoordinates, this reparents the crewlet to whatever grid or map is at the
            // destination.
            _transform.AttachToGridOrMap(ent.Owner);
            SpawnAtPosition(brain.PortalExitEffect, brain.Destination);
        }

        brain.ApartSince = null;
        End(ent);
    }

    /// <summary>
    /// Loops for as long as the owner stays dead: approach to melee range, then on arrival say a
    /// random line and play the sound, wait a random interval, and approach again.
    /// </summary>
    private void RunMourn(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.KnownOwner is not { } owner || !_mobState.IsDead(owner))
        {
            End(ent);
            return;
        }

        switch (brain.Step)
        {
            case CrewletStep.Start:
                Approach(ent, owner, brain.MeleeRange, now);
                break;

            case CrewletStep.Approach:
                var move = Move(ent, now);
                if (move == CrewletMove.Moving)
                    break;

                if (move != CrewletMove.Arrived)
                {
                    Fail(ent, now);
                    break;
                }

                var lines = _proto.Index(brain.MournLines).Values;
                Say(ent, Loc.GetString(lines[_random.Next(lines.Count)], ("name", CrewletSystem.GetShortName(Name(owner)))));
                _audio.PlayPvs(brain.MournSound, ent);
                WaitFor(ent, _random.Next(brain.MinMournInterval, brain.MaxMournInterval), now);
                break;

            case CrewletStep.Wait:
                if (now >= brain.StepEnds)
                    Approach(ent, owner, brain.MeleeRange, now);

                break;
        }
    }

    /// <summary>
    /// The Start step picks the target. A GiftRecipient that is no longer present falls back to the
    /// owner, and with no target at all the crewlet just waits DeliverTimeout and then drops the
    /// item where it stands.
    /// </summary>
    private void RunDeliver(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (HeldItem(ent) is not { } held)
        {
            brain.GiftRecipient = null;
            End(ent);
            return;
        }

        if (brain.Step == CrewletStep.Start)
        {
            if (!Present(brain.GiftRecipient))
                brain.GiftRecipient = brain.KnownOwner;

            if (brain.GiftRecipient is { } target)
                SetCourse(ent, new EntityCoordinates(target, default), brain.MeleeRange, brain.DeliverTimeout, now,
                    CrewletStep.Approach);
            else
                WaitFor(ent, brain.DeliverTimeout, now);
            return;
        }

        if (brain.Step == CrewletStep.Wait)
        {
            if (now < brain.StepEnds)
                return;

            // If the item is still held after the drop attempt, the attempt counts as a failure.
            _hands.TryDrop(ent.Owner);
            if (HeldItem(ent) != null)
                Fail(ent, now);
            else
                End(ent);
            return;
        }

        switch (Move(ent, now))
        {
            case CrewletMove.Moving:
                return;
            // Only an arrival with a recipient still present drops the item at the recipient's
            // position. Timeouts, failed moves and a vanished recipient drop it where the crewlet
            // stands.
            case CrewletMove.Arrived
                when brain.GiftRecipient is { } recipient && Present(recipient):
                _hands.TryDrop(ent.Owner, Transform(recipient).Coordinates);
                break;
            default:
                _hands.TryDrop(ent.Owner);
                break;
        }

        // The recipient is cleared on every path past movement, so the next delivery chooses
        // afresh.
        brain.GiftRecipient = null;

        if (HeldItem(ent) != null)
            Fail(ent, now);
        else
            End(ent);
    }

    /// <summary>
    /// Makes a weighted random pick: the owner weighs GiftOwnerWeight and each seen person weighs
    /// GiftWeight. Example: with owner weight 2, A weighing 1 and B weighing 3, the total is 6. A
    /// roll of 1.5 picks the owner, 2.5 picks A, and 5 picks B. Returns null when every weight is
    /// zero.
    /// </summary>
    private EntityUid? PickRecipient(Entity<CrewletBrainComponent> ent)
    {
        var brain = ent.Comp;
        TryComp(ent, out CrewletReputationComponent? reputation);

        var total = brain.KnownOwner != null ? brain.GiftOwnerWeight : 0f;
        foreach (var person in brain.People)
            total += GiftWeight(ent, reputation, person);

        if (total <= 0f)
            return null;

        var roll = _random.NextFloat() * total;

        if (brain.KnownOwner is { } owner)
        {
            roll -= brain.GiftOwnerWeight;
            if (roll < 0f)
                return owner;
        }

        // If the roll is never used up, the last person with positive weight is returned, or the
        // owner when there is none.
        EntityUid? chosen = brain.KnownOwner;
        foreach (var person in brain.People)
        {
            var weight = GiftWeight(ent, reputation, person);
            if (weight <= 0f)
                continue;

            chosen = person;
            roll -= weight;
            if (roll < 0f)
                break;
        }

        return chosen;
    }

    /// <summary>
    /// Weighs a person as a gift recipient. The owner is weighted separately, and anyone not alive
    /// nearby weighs zero. Opinions below FriendlyThreshold weigh zero, and others weigh opinion
    /// divided by the threshold floored at 1. Example: with a threshold of 20, an opinion of 30
    /// weighs 1.5.
    /// </summary>
    private float GiftWeight(Entity<CrewletBrainComponent> ent, CrewletReputationComponent? reputation, EntityUid person)
    {
        if (reputation == null || person == ent.Comp.KnownOwner || !AliveNearby(ent, person))
            return 0f;

        var opinion = _reputation.GetOpinion((ent, reputation), person);
        return opinion < reputation.FriendlyThreshold ? 0f : opinion / MathF.Max(reputation.FriendlyThreshold, 1f);
    }

    /// <summary>
    /// Ignores an active-hand entity that has the virtual-item component, so only a real item
    /// counts as held.
    /// </summary>
    private EntityUid? HeldItem(EntityUid uid)
    {
        return _hands.GetActiveItem(uid) is { } held && !_virtualItemQuery.HasComp(held) ? held : null;
    }

    /// <summary>
    /// Greeted is set at Start, so a greeting that cannot reach the owner is not retried until the
    /// owner changes. A failed move simply ends the activity, without Fail.
    /// </summary>
    private void RunGreet(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.KnownOwner is not { } owner)
        {
            End(ent);
            return;
        }

        switch (brain.Step)
        {
            case CrewletStep.Start:
                brain.Greeted = true;
                Approach(ent, owner, brain.MeleeRange, now);
                break;

            case CrewletStep.Approach:
                var move = Move(ent, now);
                if (move == CrewletMove.Moving)
                    break;

                if (move != CrewletMove.Arrived)
                {
                    End(ent);
                    break;
                }

                Interact(ent, owner);
                WaitFor(ent, brain.HugRest, now);
                break;

            case CrewletStep.Wait:
                if (now >= brain.StepEnds)
                    End(ent);
                break;
        }
    }

    /// <summary>
    /// An owner that is itself a crewlet is ignored. Each crewlet can hold one pending emote, so
    /// emotes arriving while one is queued are skipped for that crewlet.
    /// </summary>
    private void OnOwnerEmote(Entity<CrewletOwnerComponent> ent, ref EmoteEvent args)
    {
        if (_crewletQuery.HasComp(ent))
            return;

        var now = _timing.CurTime;
        foreach (var crewlet in ent.Comp.Crewlets)
        {
            if (!TryComp(crewlet, out CrewletBrainComponent? brain)
                || !brain.Active
                || brain.PendingEmote != null
                || !_random.Prob(brain.ParrotChance)
                || !InSight((crewlet, brain), ent))
                continue;

            brain.PendingEmote = args.Emote.ID;
            brain.PendingEmoteAt = now + _random.Next(brain.MinParrotDelay, brain.MaxParrotDelay);
        }
    }

    /// <summary>
    /// The pending emote is cleared before the attempt, so an emote that fails is dropped and not
    /// remembered.
    /// </summary>
    private void UpdateParrot(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.PendingEmote is not { } emote || now < brain.PendingEmoteAt)
            return;

        brain.PendingEmote = null;
        if (!_chat.TryEmoteWithChat(ent, emote, ChatTransmitRange.Normal, false, null, false, true))
            return;

        // Moves the emote to the end of the list without duplicates, trimming the oldest first.
        // Example: with MaxEmoteMemory 3, [a,c,b] plus d becomes [c,b,d]. The Count > 0 guard ends
        // the loop when MaxEmoteMemory is zero or less.
        brain.Emotes.Remove(emote);
        while (brain.Emotes.Count > 0 && brain.Emotes.Count >= brain.MaxEmoteMemory)
            brain.Emotes.RemoveAt(0);

        brain.Emotes.Add(emote);
    }

    /// <summary>
    /// Replays one random remembered emote and finishes in a single step.
    /// </summary>
    private void RunMimic(Entity<CrewletBrainComponent> ent)
    {
        var emotes = ent.Comp.Emotes;
        if (emotes.Count > 0)
            _chat.TryEmoteWithChat(ent, emotes[_random.Next(emotes.Count)], ChatTransmitRange.Normal,
                false, null, false, true);

        End(ent);
    }

    /// <summary>
    /// Rescans only once per ScanInterval. Scanned tells the rest of the update whether the
    /// category lists were just rebuilt.
    /// </summary>
    private void Perceive(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;

        brain.Scanned = now >= brain.NextScan;
        if (!brain.Scanned)
            return;

        brain.NextScan = now + brain.ScanInterval;
        brain.People.Clear();
        brain.Sleepers.Clear();
        brain.Animals.Clear();
        brain.Prey.Clear();
        brain.Items.Clear();
        brain.Tables.Clear();
        brain.Windows.Clear();
        brain.Seats.Clear();
        brain.Puddles.Clear();
        brain.Edibles.Clear();
        brain.Crewlets.Clear();
        brain.Anomalies.Clear();

        // Drops target cooldowns that have expired or whose entity is being deleted.
        foreach (var (uid, ready) in brain.TargetReadyAt)
        {
            if (ready <= now || TerminatingOrDeleted(uid))
                brain.TargetReadyAt.Remove(uid);
        }

        Scan(ent);
        foreach (var uid in _scan)
        {
            Sort(brain, uid);
        }

        // _scan is a shared buffer, so it is emptied once sorting is done.
        _scan.Clear();

        NoticeFriends(ent, now);
    }

    /// <summary>
    /// Includes dynamic and sundries entities but not static ones. Uncontained leaves out anything
    /// inside a container.
    /// </summary>
    private void Scan(Entity<CrewletBrainComponent> ent)
    {
        _scan.Clear();
        _lookup.GetEntitiesInRange(ent.Owner, ent.Comp.VisionRadius, _scan,
            LookupFlags.Dynamic | LookupFlags.Sundries | LookupFlags.Approximate | LookupFlags.Uncontained);
    }

    /// <summary>
    /// Arrivals are people and other crewlets that entered HelloLeaveRange since the last scan.
    /// Someone who stays inside that range never re-arrives, so they must leave it and come back to
    /// be greeted again.
    /// </summary>
    private void NoticeFriends(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;

        foreach (var (person, ready) in brain.HelloReadyAt)
        {
            if (ready <= now || TerminatingOrDeleted(person))
                brain.HelloReadyAt.Remove(person);
        }

        _near.Clear();
        foreach (var person in brain.People)
        {
            if (DistanceTo(ent, person) <= brain.HelloLeaveRange)
                _near.Add(person);
        }

        foreach (var crewlet in brain.Crewlets)
        {
            if (crewlet != ent.Owner && DistanceTo(ent, crewlet) <= brain.HelloLeaveRange)
                _near.Add(crewlet);
        }

        foreach (var person in _near)
        {
            if (!brain.Nearby.Contains(person))
                brain.Arrivals.Add(person);
        }

        // Arrivals who left again before being handled are forgotten.
        brain.Arrivals.IntersectWith(_near);
        brain.Nearby.Clear();
        brain.Nearby.UnionWith(_near);
        _near.Clear();

        TryComp(ent, out CrewletReputationComponent? reputation);
        foreach (var person in brain.Nearby)
        {
            if (!brain.Arrivals.Contains(person) || DistanceTo(ent, person) > brain.HelloRange)
                continue;

            var welcomes = Welcomes(ent, reputation, person, now);
            // While a hello candidate is already pending, a welcomed arrival stays in Arrivals for
            // a later scan instead of being consumed.
            if (welcomes && brain.HelloCandidate != null)
                continue;

            brain.Arrivals.Remove(person);
            // Recognition takes priority over a plain hello. Arrivals that are neither recognised
            // nor welcomed are dropped.
            if (Recognizes(ent, person, now))
                brain.RecognizeCandidate = person;
            else if (welcomes)
                brain.HelloCandidate = person;
        }
    }

    /// <summary>
    /// Dead mobs are never welcomed. Other crewlets share one CrewletHelloReadyAt cooldown. People
    /// need a reputation component, no active hello cooldown and an opinion at or above
    /// FriendlyThreshold.
    /// </summary>
    private bool Welcomes(Entity<CrewletBrainComponent> ent, CrewletReputationComponent? reputation,
        EntityUid person, TimeSpan now)
    {
        if (!_mobState.IsAlive(person))
            return false;

        if (_crewletQuery.HasComp(person))
            return now >= ent.Comp.CrewletHelloReadyAt;

        return reputation != null
               && !ent.Comp.HelloReadyAt.ContainsKey(person)
               && _reputation.GetOpinion((ent, reputation), person) >= reputation.FriendlyThreshold;
    }

    /// <summary>
    /// Mobs return early, so they never land in the item or furniture lists. A non-mob can land in
    /// several lists at once.
    /// </summary>
    private void Sort(CrewletBrainComponent brain, EntityUid uid)
    {
        if (_mobStateQuery.HasComp(uid))
        {
            if (_crewletQuery.HasComp(uid))
                brain.Crewlets.Add(uid);
            else if (_humanoidQuery.HasComp(uid))
                brain.People.Add(uid);
            else if (_popupQuery.HasComp(uid))
                brain.Animals.Add(uid);

            // Humanoids are never prey, whatever the whitelist says.
            if (!_humanoidQuery.HasComp(uid) && _whitelist.IsWhitelistPass(brain.PreyWhitelist, uid)
                                             && !_whitelist.IsWhitelistPass(brain.PreyBlacklist, uid))
                brain.Prey.Add(uid);

            if (_sleepingQuery.HasComp(uid))
                brain.Sleepers.Add(uid);

            return;
        }

        // Anchored items are skipped.
        if (_itemQuery.HasComp(uid) && !Transform(uid).Anchored)
            brain.Items.Add(uid);

        if (_edibleQuery.HasComp(uid))
            brain.Edibles.Add(uid);

        if (_climbableQuery.HasComp(uid))
            brain.Tables.Add(uid);

        if (_strapQuery.HasComp(uid))
            brain.Seats.Add(uid);

        if (_puddleQuery.HasComp(uid))
            brain.Puddles.Add(uid);

        // Windows need both the wall-mount component and the _popupQuery component.
        if (_wallMountQuery.HasComp(uid) && _popupQuery.HasComp(uid))
            brain.Windows.Add(uid);

        // Only anomalies whose core prototype equals MergeCore are listed.
        if (_anomalyQuery.TryComp(uid, out var anomaly) && anomaly.CorePrototype == brain.MergeCore)
            brain.Anomalies.Add(uid);
    }
}
