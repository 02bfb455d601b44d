using System.Linq;
using System.Numerics;
using Content.Omu.Shared.Crewlet;
using Content.Server.Atmos.Rotting;
using Content.Server.Atmos.EntitySystems;
using Content.Server.Atmos.Components;
using Content.Server.Forensics;
using Content.Server.NPC;
using Content.Server.NPC.Components;
using Content.Server.NPC.HTN;
using Content.Server.NPC.Systems;
using Content.Server.Speech.Components;
using Content.Server.Zombies;
using Content.Shared.ActionBlocker;
using Content.Shared.DoAfter;
using Content.Shared.Interaction;
using Content.Shared.Emp;
using Content.Shared.Fluids.Components;
using Content.Shared.Destructible;
using Content.Shared.Doors.Components;
using Content.Shared.Doors.Systems;
using Content.Shared.Hands.Components;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.IdentityManagement;
using Content.Shared.CombatMode;
using Content.Server.Construction.Components;
using Content.Shared.Construction.Components;
using Content.Shared.Damage;
using Content.Shared.Damage.Components;
using Content.Shared.Damage.Events;
using Content.Shared.Damage.Systems;
using Content.Shared.Examine;
using Content.Shared.Body.Components;
using Content.Shared.Body.Part;
using Content.Shared.Body.Systems;
using Content.Shared.Chemistry;
using Content.Shared.Chemistry.Components;
using Content.Shared.Clothing;
using Content.Shared.Clothing.EntitySystems;
using Content.Shared.Clothing.Components;
using Content.Shared.Inventory;
using Content.Shared.Inventory.VirtualItem;
using Content.Shared.Humanoid;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Components;
using Content.Shared.Mobs.Systems;
using Content.Shared.Movement.Systems;
using Content.Shared.Movement.Components;
using Content.Shared.Nutrition.Components;
using Content.Shared.Physics;
using Content.Shared.Tag;
using Content.Shared.Ghost;
using Content.Shared.Ghost.Roles.Components;
using Content.Shared.Popups;
using Content.Shared.Cuffs.Components;
using Content.Shared.Cuffs;
using Content.Shared.Power;
using Content.Shared.Revenant.Components;
using Content.Shared.Silicons.Borgs.Components;
using Content.Shared.StatusEffect;
using Content.Shared.Strip.Components;
using Content.Shared.Weapons.Melee;
using Content.Shared.Weapons.Melee.Components;
using Content.Shared.Weapons.Melee.Events;
using Content.Shared.Weapons.Ranged;
using Content.Shared.Weapons.Ranged.Components;
using Content.Shared.Xenoarchaeology.Artifact;
using Content.Shared.CCVar;
using Content.Shared.Storage.Components;
using Robust.Server.GameObjects;
using Robust.Shared.Audio;
using Robust.Shared.Configuration;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Player;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Crewlet;

public sealed partial class CrewletBrainSystem : EntitySystem
{
    // what makes a tile too crowded to stand on
    private const CollisionGroup SpotBlockMask = (CollisionGroup) 542;

    /// <summary>
    /// Picks a nearby walkable spot to wander to. The points are world positions, which is not how
    /// a map is laid out when the station is offset, so room is checked in the map's own grid.
    /// </summary>
    private EntityCoordinates? PickSpot(Entity<CrewletBrainComponent> ent, EntityUid anchor, float radius)
    {
        var origin = _transform.GetMapCoordinates(anchor);
        // An anchor on another map falls back to the crewlet's own position, so the spot stays on
        // its map.
        if (origin.MapId != Transform(ent).MapID)
            origin = _transform.GetMapCoordinates(ent);

        // Three random tries. A null result is left for the caller to handle.
        for (var attempt = 0; attempt < PickAttempts; attempt++)
        {
            var spot = origin.Offset(_random.NextVector2(radius));
            var coords = ToGridCoordinates(spot);
            // Rejects space, tiles blocked by SpotBlockMask, and spots within KeepAwayRange of a
            // disliked crewmate.
            if (_turf.GetTileRef(coords) is { } tile && !_turf.IsSpace(tile) && !_turf.IsTileBlocked(tile, SpotBlockMask, 0.1f) && !NearDisliked(ent, spot.Position))
                return coords;
        }

        return null;
    }

    private bool UseAlternative(Entity<CrewletBrainComponent> ent, EntityUid target, TimeSpan now)
    {
        // Takes the id the next doafter will get before acting, so afterwards a changed id shows
        // that the action started a doafter of its own.
        var doAfters = NextDoAfter(ent);

        // another action interrupts combat, hugging a mob clutched in combat mode cancels itself
        if (_combat.IsInCombatMode(ent))
            _combat.SetInCombatMode(ent, false);

        // A failed alt interaction waits for nothing, but combat mode has already been turned off.
        if (!_interaction.AltInteract(ent, target))
            return false;

        // claws and similar act instantly, those still get a short time to settle
        WaitFor(ent, DoAfterWait(ent, doAfters), now);
        return true;
    }

    private ushort NextDoAfter(EntityUid uid)
    {
        // Without a DoAfterComponent the id is 0.
        return CompOrNull<DoAfterComponent>(uid)?.NextId ?? 0;
    }

    private TimeSpan DoAfterWait(EntityUid uid, ushort nextId)
    {
        // no doafter was started by the action, so the short wait is enough
        if (!TryComp<DoAfterComponent>(uid, out var doAfters) || doAfters.NextId == nextId)
            return AlternativeWait;

        foreach (var (id, doAfter) in doAfters.DoAfters)
        {
            // The doafter started by the action carries the id taken beforehand. The wait covers
            // its full delay plus grace.
            if (id == nextId)
                return doAfter.Args.Delay + DoAfterGrace;
        }

        // The started doafter is already gone from the list, so only the short wait is used.
        return AlternativeWait;
    }

    private void NoticeRival(Entity<CrewletOwnerComponent> owner, EntityUid rival)
    {
        // only a person being actively asked for something counts as a rival
        if (!_mobStateQuery.HasComp(rival) || !_popupQuery.TryComp(rival, out var popup) || popup.LastInteractTime != _timing.CurTime)
            return;

        foreach (var crewlet in owner.Comp.Crewlets)
        {
            // Skips a crewlet that is itself the rival, as well as inactive crewlets.
            if (crewlet == rival || !TryComp<CrewletBrainComponent>(crewlet, out var brain) || !brain.Active)
                continue;

            // the crewlet has to be fond of the person it is about to fight for, it leaves the rest alone
            if (!TryComp<CrewletReputationComponent>(crewlet, out var reputation) || _reputation.GetOpinion((crewlet, reputation), owner) < reputation.FriendlyThreshold)
                continue;
            if (!InSight((crewlet, brain), owner))
                continue;
            // Each eligible crewlet rolls on its own, so several may grow jealous of the same
            // interaction.
            if (!_random.Prob(brain.JealousChance))
                continue;

            brain.Rival = rival;
            // Memory runs from the moment of the interaction, not from when the crewlet noticed
            // it.
            brain.JealousUntil = popup.LastInteractTime + brain.JealousMemory;
        }
    }

    /// <summary>
    /// Goes for the person the owner was just busy with, as long as it still remembers them and
    /// that person is still around.
    /// </summary>
    private bool WantsJealous(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.Rival is not { } rival)
            return false;

        // Once memory runs out or the rival is gone, the rival is forgotten rather than retried
        // later.
        if (now >= brain.JealousUntil || !Present(rival))
        {
            brain.Rival = null;
            return false;
        }

        if (!IsReady(brain, CrewletActivity.Jealous, now))
            return false;

        // The rival moves into Candidate and is cleared, so each noticed interaction gives at most
        // one outburst.
        brain.Candidate = rival;
        brain.Rival = null;
        return true;
    }

    private void RunJealous(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        switch (brain.Step)
        {
            case CrewletStep.Start:
                // after a long run the rival may have wandered off
                if (brain.Target is not { } pal || !Present(pal)) { End(ent); return; }

                Approach(ent, pal, brain.MeleeRange, now);
                break;
            // runs at the rival; once back at the owner it hugs them instead
            case CrewletStep.Approach:
                switch (Move(ent, now))
                {
                    case CrewletMove.Moving:
                        return;
                    // Arriving after the rival has gone falls through to End.
                    case CrewletMove.Arrived when brain.Target is { } rival && Present(rival):
                        // Arrival at the owner can only follow ShoveRival switching the target,
                        // since a rival is never the owner's own entry.
                        if (rival == brain.KnownOwner)
                        {
                            Interact(ent, rival);
                            WaitFor(ent, brain.HugRest, now);
                        }
                        else
                        {
                            brain.Step = CrewletStep.Act;
                            // StepEnds now serves as the strike deadline instead of the walk
                            // deadline.
                            brain.StepEnds = now + brain.StrikeTimeout;
                            ShoveRival(ent, now);
                        }

                        break;
                    default:
                        End(ent);
                        break;
                }

                break;
            // still at hand: swing until the strike time runs out, then go back to the owner
            case CrewletStep.Act:
                ShoveRival(ent, now);
                break;
            case CrewletStep.Wait:
                if (now >= brain.StepEnds)
                    End(ent);
                break;
        }
    }

    private void ShoveRival(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        // Keeps swinging while the rival is present, the strike time has not run out, they are
        // within interact range and Strike returns false. Any other case turns back to the owner.
        if (brain.Target is { } rival
            && Present(rival)
            && now < brain.StepEnds
            && DistanceTo(ent, rival) <= brain.InteractRange
            && !Strike(ent, rival, true))
            return;

        if (brain.KnownOwner is not { } owner || !Present(owner))
        {
            End(ent);
            return;
        }

        // With the owner as target, arriving in the Approach step hugs them instead of striking.
        brain.Target = owner;
        Approach(ent, owner, brain.MeleeRange, now);
    }

    /// <summary>
    /// Keeps away from a disliked crewmate by walking off to the other side of the room.
    /// </summary>
    private bool WantsKeepAway(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        if (!ent.Comp.Scanned || !IsReady(ent.Comp, CrewletActivity.KeepAway, now))
            return false;

        if (NearestDisliked(ent) is not { } crewmate)
            return false;

        ent.Comp.Candidate = crewmate;
        return true;
    }

    private void RunKeepAway(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        if (ent.Comp.Step == CrewletStep.Start)
        {
            var threat = ent.Comp.Target;
            if (threat is not { } hated || !Present(hated) || PickRefuge(ent, hated) is not { } dest)
            {
                Fail(ent, now);
                return;
            }

            SetCourse(ent, dest, RefugeArrival, ent.Comp.MoveTimeout, now);
            Complain(ent, hated, now);
        }

        // Move also runs on the Start tick, so steering registers as soon as the course is set.
        switch (Move(ent, now))
        {
            case CrewletMove.Moving:
                break;
            case CrewletMove.Arrived:
                End(ent);
                break;
            default:
                Fail(ent, now);
                break;
        }
    }

    private EntityUid? NearestDisliked(Entity<CrewletBrainComponent> ent)
    {
        if (!TryComp<CrewletReputationComponent>(ent, out var reputation))
            return null;

        EntityUid? nearest = null;
        // Starting at KeepAwayRange returns only crewmates strictly inside it, and null when there
        // are none.
        var nearestDist = ent.Comp.KeepAwayRange;
        foreach (var crewmate in ent.Comp.People)
        {
            if (!Disliked(ent, reputation, crewmate))
                continue;

            var dist = DistanceTo(ent, crewmate);
            if (dist >= nearestDist)
                continue;

            nearest = crewmate;
            nearestDist = dist;
        }

        return nearest;
    }

    private bool NearDisliked(Entity<CrewletBrainComponent> ent, Vector2 position)
    {
        if (!TryComp<CrewletReputationComponent>(ent, out var reputation))
            return false;

        var range = ent.Comp.KeepAwayRange;
        foreach (var crewmate in ent.Comp.People)
        {
            if (Disliked(ent, reputation, crewmate)
                && (_transform.GetWorldPosition(crewmate) - position).Length() < range)
                return true;
        }

        return false;
    }

    private bool Disliked(Entity<CrewletBrainComponent> ent, CrewletReputationComponent reputation, EntityUid crewmate)
    {
        // Dead, deleting or contained crewmates are not avoided. An opinion at or below
        // WaryThreshold counts as disliked.
        return !TerminatingOrDeleted(crewmate)
               && _mobState.IsAlive(crewmate)
               && !_container.IsEntityInContainer(crewmate)
               && _reputation.GetOpinion((ent.Owner, reputation), crewmate) <= reputation.WaryThreshold;
    }

    /// <summary>
    /// Walkable ground on the far side of the room from the crewmate being avoided.
    /// </summary>
    private EntityCoordinates? PickRefuge(Entity<CrewletBrainComponent> ent, EntityUid threat)
    {
        var origin = Transform(ent);
        var threatPos = _transform.GetWorldPosition(threat);

        var away = _transform.GetWorldPosition(origin) - threatPos;
        // The squared length is below 0.0001, so the crewlet stands within 0.01 of the threat.
        // Normalising that would give NaN, so it flees along +X.
        var heading = away.LengthSquared() > 0.0001f ? Vector2.Normalize(away) : Vector2.UnitX;

        // a little past steady distance, which also keeps clear of the threat's personal space
        var dest = ent.Comp.KeepAwayRange + RefugeMargin;

        // tries straight behind first, then gives way to either side of the threat
        foreach (var angle in RefugeAngles)
        {
            // The spot is measured from the threat, not the crewlet. With a KeepAwayRange of 3 it
            // lies 3.5 units from the threat.
            var here = threatPos + new Angle(angle).RotateVec(heading) * dest;
            var coords = ToGridCoordinates(new MapCoordinates(here, origin.MapID));

            // Same test as PickSpot. A refuge near another disliked crewmate is also rejected.
            if (_turf.GetTileRef(coords) is { } tile
                && !_turf.IsSpace(tile)
                && !_turf.IsTileBlocked(tile, SpotBlockMask, 0.1f)
                && !NearDisliked(ent, here))
                return coords;
        }

        // No refuge on any angle makes the activity fail.
        return null;
    }

    private void SetWalking(EntityUid uid, bool walking)
    {
        // Returns when the mover already moves as asked.
        if (!TryComp<InputMoverComponent>(uid, out var mover) || mover.Sprinting != walking)
            return;

        _mover.SetSprinting((uid, mover), 0, walking);

        if (!walking)
            mover.CurTickWalkMovement = Vector2.Zero;
    }

    #region crewmate merging

    private void InitializeMerge()
    {
        SubscribeLocalEvent<CrewletBrainComponent, CrewletMergeDoAfterEvent>(OnMergeDoAfter);
    }

    /// <summary>
    /// Heads for the nearest noticed anomaly to merge with it.
    /// </summary>
    private bool WantsMerge(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (!brain.Scanned || brain.Anomalies.Count == 0 || !IsReady(brain, CrewletActivity.Merge, now))
            return false;

        if (PickNearest(ent, brain.Anomalies, CrewletPick.Anomaly, now, brain.MergeNoticeRange) is not { } anomaly)
            return false;

        brain.Candidate = anomaly;
        return true;
    }

    private void RunMerge(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        // Checked every tick, so a target taken over mid-walk ends the activity at once.
        if (brain.Target is not { } anomaly || !_merge.CanMerge(anomaly))
        {
            // taken over or gone altogether
            End(ent);
            return;
        }

        switch (brain.Step)
        {
            case CrewletStep.Start:
                Approach(ent, anomaly, brain.MeleeRange, now);
                break;
            case CrewletStep.Approach:
                switch (Move(ent, now))
                {
                    case CrewletMove.Moving:
                        return;
                    // Arrival counts only if the merge doafter starts. Otherwise the activity
                    // fails.
                    case CrewletMove.Arrived when StartMerge(ent, anomaly):
                        // End waits for the doafter plus grace, though OnMergeDoAfter may end it
                        // earlier.
                        WaitFor(ent, brain.MergeTime + DoAfterGrace, now);
                        break;
                    default:
                        Fail(ent, now);
                        break;
                }

                break;
            // waits out the merge doafter
            case CrewletStep.Wait:
                if (now >= brain.StepEnds)
                    End(ent);
                break;
        }
    }

    private bool StartMerge(Entity<CrewletBrainComponent> ent, EntityUid anomaly)
    {
        // BreakOnMove means the crewlet must stand still. MultiplyDelay false keeps the delay at
        // MergeTime.
        var args = new DoAfterArgs(EntityManager, ent, ent.Comp.MergeTime, new CrewletMergeDoAfterEvent(), ent, anomaly)
        {
            BreakOnMove = true,
            BreakOnDamage = true,
            MultiplyDelay = false,
        };

        // ActivityDoAfter is set only when the doafter really starts, which OnMergeDoAfter relies
        // on.
        if (!_doAfter.TryStartDoAfter(args, out ent.Comp.ActivityDoAfter))
            return false;

        _rotate.TryFaceCoordinates(ent, _transform.GetWorldPosition(anomaly));

        // the sprite swaps when the part lands, which is too late to be obvious to anyone watching
        var name = Identity.Entity(ent.Owner, EntityManager);
        _popup.PopupEntity(Loc.GetString(ent.Comp.MergeStartText, ("crewlet", name)), ent, PopupType.LargeCaution);
        _audio.PlayPvs(ent.Comp.MergeStartSound, ent);
        return true;
    }

    private void OnMergeDoAfter(Entity<CrewletBrainComponent> ent, ref CrewletMergeDoAfterEvent args)
    {
        if (args.Handled)
            return;

        args.Handled = true;

        // Read before clearing. A doafter the brain did not start through StartMerge leaves
        // ActivityDoAfter null, so it never ends the current activity.
        var decided = ent.Comp.ActivityDoAfter != null;
        ent.Comp.ActivityDoAfter = null;

        var name = Identity.Entity(ent.Owner, EntityManager);

        if (!args.Cancelled
            && args.Target is { } anomaly
            && _crewletQuery.TryComp(ent, out var crewlet)
            && _merge.TryMerge((ent, crewlet), anomaly))
        {
            // the part is on; from here on the old personality is only in the way
            StopThinking(ent);
            // Thinking stops before the HTN component goes, so nothing is left running against a
            // removed planner.
            RemComp<HTNComponent>(ent);

            _popup.PopupEntity(Loc.GetString(ent.Comp.MergeText, ("crewlet", name)), anomaly, PopupType.LargeCaution);
            _audio.PlayPvs(ent.Comp.MergeSound, anomaly);
            return;
        }

        // A cancelled or failed merge always puts merging on cooldown, whoever started it.
        ent.Comp.ActivityReadyAt[CrewletActivity.Merge] = _timing.CurTime + ent.Comp.MergeRetry;

        // only a merge the brain started itself ends the activity
        if (decided && ent.Comp.Activity == CrewletActivity.Merge)
            End(ent);
    }
    #endregion

    #region mixing habits

    /// <summary>
    /// Adds a chance to mix two learned habits: the tool of one used on the target of another.
    /// </summary>
    private float AddMixupChoice(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;

        // one habit lends its tool, another its target
        if (PickDonor(brain.Habits, Tooled) is not { } toolDonor || PickDonor(brain.Habits, Aimed) is not { } targetDonor)
            return 0f;

        // a mix it already knows adds nothing
        if (IndexOf(brain.Habits, new CrewletHabitKey(CrewletToolAction.Use, toolDonor.Key.Tool, targetDonor.Key.Target, null, null, targetDonor.Key.Group, toolDonor.Key.ToolGroup, null)) >= 0)
            return 0f;

        // The copy keeps every other field of the target habit.
        var candidate = targetDonor with
        {
            Key = new CrewletHabitKey(CrewletToolAction.Use, toolDonor.Key.Tool, targetDonor.Key.Target, null, null, targetDonor.Key.Group, toolDonor.Key.ToolGroup, null),
            ToolState = toolDonor.ToolState,
            Form = toolDonor.Form,
            // the phrase is not carried over
            Phrase = null,
        };

        brain.Mixup = candidate;

        return AddHabitChoice(ent, candidate, HabitWeight(brain, candidate), revisit: false, now);
    }

    private CrewletHabit? PickDonor(List<CrewletHabit> habits, Func<CrewletHabitKey, bool> donates)
    {
        // reservoir pick, one donor is taken at random
        CrewletHabit? chosen = null;
        var matches = 0;
        foreach (var habit in habits)
        {
            if (!habit.Learned || !donates(habit.Key))
                continue;

            matches++;
            // The k-th match replaces the choice with chance 1/k, so each of n matches ends up
            // chosen with chance 1/n. With three matches the first survives with 1 × 1/2 × 2/3 =
            // 1/3.
            if (_random.Next(matches) == 0)
                chosen = habit;
        }

        return chosen;
    }

    private static bool Aimed(CrewletHabitKey key)
    {
        // Needs a target or group, plus one of four actions.
        return key is { Target: not null } or { Group: not null }
               && key.Action is CrewletToolAction.Use or CrewletToolAction.Hand or CrewletToolAction.Activate
                   or CrewletToolAction.Verb;
    }
    #endregion

    #region walking around

    /// <summary>
    /// Starts walking to a spot. The walk ends once the destination is within <paramref name="range"/>,
    /// or gives up after the timeout so a blocked route cant stall the plan.
    /// </summary>
    private void SetCourse(
        Entity<CrewletBrainComponent> ent,
        EntityCoordinates destination,
        float range,
        TimeSpan timeout,
        TimeSpan now,
        CrewletStep step = CrewletStep.Approach)
    {
        // drops the old route first
        StopMoving(ent);
        ent.Comp.Step = step;
        ent.Comp.Destination = destination;
        ent.Comp.MoveRange = range;
        // StepEnds is shared: here it is the walk deadline that Move checks.
        ent.Comp.StepEnds = now + timeout;
    }

    private void Approach(Entity<CrewletBrainComponent> ent, EntityUid target, float range, TimeSpan now)
    {
        // The destination is relative to the target, so it follows the target as it moves.
        SetCourse(ent, new EntityCoordinates(target, Vector2.Zero), range, ent.Comp.MoveTimeout, now);
    }

    /// <summary>
    /// Advances a walk one step: reports arrival, failure or timeout, and keeps the steering
    /// pointed at the destination.
    /// </summary>
    private CrewletMove Move(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var destination = ent.Comp.Destination;
        // An invalid destination, such as one on a deleted entity, fails the walk at once.
        if (!destination.IsValid(EntityManager))
        {
            StopMoving(ent);
            return CrewletMove.Failed;
        }

        // TryDistance fails across maps. Then no arrival is reported and the walk goes on until
        // timeout or failure.
        if (Transform(ent).Coordinates.TryDistance(EntityManager, _transform, destination, out var distance) && distance <= ent.Comp.MoveRange)
        {
            StopMoving(ent);
            return CrewletMove.Arrived;
        }

        // stands still while prying a door, and the walk does not time out meanwhile
        if (PryingDoor(ent))
        {
            StopMoving(ent);
            // The deadline is pushed to at least one door interval from now and never shortened,
            // so a long pry does not cause a timeout.
            if (ent.Comp.StepEnds < now + ent.Comp.DoorTryInterval)
                ent.Comp.StepEnds = now + ent.Comp.DoorTryInterval;
            return CrewletMove.Moving;
        }

        if (now >= ent.Comp.StepEnds)
        {
            StopMoving(ent);
            return CrewletMove.TimedOut;
        }

        if (!_steeringQuery.TryComp(ent, out var steering))
        {
            // starts steering towards the destination
            steering = _steering.Register(ent, destination);
            // The first tick only registers steering. Its status is read from the next tick on.
            steering.Range = ent.Comp.MoveRange;
            return CrewletMove.Moving;
        }

        if (steering.Status == SteeringStatus.NoPath)
        {
            StopMoving(ent);
            return CrewletMove.Failed;
        }

        // gives up on a route that is blocked
        if (!ClearWay(ent, steering, now))
        {
            StopMoving(ent);
            return CrewletMove.Failed;
        }

        // being in range of the steering target is not arrival yet, the distance check above decides that
        if (steering.Status == SteeringStatus.InRange)
            steering.Status = SteeringStatus.Moving;

        // a moved destination gets a fresh route
        if (!steering.Coordinates.Equals(destination))
            _steering.Register(ent, destination, steering);

        steering.Range = ent.Comp.MoveRange;
        return CrewletMove.Moving;
    }

    private EntityCoordinates ToGridCoordinates(MapCoordinates spot)
    {
        // Over a grid the coordinates are relative to that grid, otherwise to the map.
        return _mapManager.TryFindGridAt(spot, out var grid, out _) ? _transform.ToCoordinates(grid, spot) : _transform.ToCoordinates(spot);
    }

    private void StopMoving(EntityUid uid)
    {
        if (_steeringQuery.TryComp(uid, out var steering))
            _steering.Unregister(uid, steering);
    }

    private float DistanceTo(EntityUid uid, EntityUid other)
    {
        var a = Transform(uid);
        var b = Transform(other);

        // Different maps give infinity, so every range comparison fails.
        if (a.MapID != b.MapID)
            return float.PositiveInfinity;

        return (_transform.GetWorldPosition(a) - _transform.GetWorldPosition(b)).Length();
    }
    #endregion
}
