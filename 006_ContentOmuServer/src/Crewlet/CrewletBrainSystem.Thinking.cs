/*
 * Drives a crewlet's non-player behaviour. Think runs each tick in a fixed order: owner tracking,
 * perception, speech, Choose picks an activity, and Run executes that activity's step machine.
 * Casting adds a copy of an action prototype to the crewlet, aims it at the tool target or spot,
 * and performs it. Retaliate and Punch approach a target, strike in melee and then set a rest
 * period, while FightCrewlet limits how long crewlets fight each other. Heard chat sets summon,
 * stay and fetch state that the Wants checks and Run methods later use. StartThinking must set
 * Active before Think does anything, and StopThinking clears it again.
 */
using System.Linq;
using System.Numerics;
using Content.Server.Administration.Logs;
using Content.Server.Ghost;
using Content.Server.NPC.Components;
using Content.Server.NPC.Systems;
using Content.Server.NPC.Pathfinding;
using Content.Omu.Shared.Crewlet;
using Content.Shared.Actions;
using Content.Shared.Actions.Components;
using Content.Shared.Actions.Events;
using Content.Shared.Bed.Sleep;
using Content.Shared.Chat;
using Content.Shared.CombatMode;
using Content.Shared.Database;
using Content.Shared.Doors.Components;
using Content.Shared.Emoting;
using Content.Shared.Fluids.Components;
using Content.Shared.Ghost;
using Content.Shared.Humanoid;
using Content.Shared.IdentityManagement;
using Content.Shared.Interaction.Components;
using Content.Shared.Inventory.VirtualItem;
using Content.Shared.Mind.Components;
using Content.Shared.Mobs.Systems;
using Content.Shared.Movement.Components;
using Content.Shared.Popups;
using Content.Shared.Prying.Components;
using Content.Shared.Physics;
using Content.Shared.Physics.Controllers;
using Content.Shared.Storage.Components;
using Content.Shared.Weapons.Melee;
using Content.Shared.Whitelist;
using Content.Shared.Buckle.Components;
using Content.Velrivo.Maths.FixedPoint;
using Content.Shared.Climbing.Components;
using Content.Shared.Movement.Pulling.Systems;
using Content.Shared.Nutrition.Components;
using Content.Shared.Sound.Components;
using Content.Shared.VendingMachines;
using Content.Shared.Wall;
using Robust.Shared.Audio.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.Input.Binding;
using Robust.Shared.Localization;
using Robust.Shared.Map;
using Robust.Shared.Physics.Systems;
using Robust.Shared.Random;
using Content.Shared.Nutrition.EntitySystems;
using Content.Shared.Anomaly.Components;
using Content.Shared.Coordinates;
using Content.Shared.Dataset;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Item;
using Content.Shared.Mobs.Components;
using Content.Shared.Storage;
using Content.Shared.Tiles;
using Content.Shared.Timing;
using Content.Shared.Weapons.Ranged.Components;
using Content.Shared.Weapons.Melee.Events;
using Robust.Shared.Prototypes;
using Robust.Shared.Threading;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Crewlet;

public sealed partial class CrewletBrainSystem : EntitySystem
{
    /// <summary>
    /// Returns false only when the action cannot be obtained, is invalid or cannot be aimed. A
    /// performed but fumbled cast still returns true after an emote, so the caller counts the
    /// attempt as used either way.
    /// </summary>
    private bool Cast(Entity<CrewletBrainComponent> ent, EntProtoId ability)
    {
        var brain = ent.Comp;
        if (Copy(ent, ability) is not { } action || !_actions.ValidAction(action) || !Aim(ent, action))
            return false;

        if (!Unleash(ent, action))
        {
            _chat.TrySendInGameICMessage(ent,
                Loc.GetString(brain.FumbleText, ("action", action.Owner)),
                InGameICChatType.Emote,
                false);
            return true;
        }

        // Only casts that went through are logged: user, action, target, and the known owner whose
        // ability was copied.
        _adminLog.Add(LogType.Action, impact: default, $"{ToPrettyString(ent):user} used {ToPrettyString(action):action} on {ToPrettyString(brain.ToolTarget):target}, learned from {ToPrettyString(brain.KnownOwner):subject}");
        return true;
    }

    /// <summary>
    /// Keeps one action per prototype in brain.Casts. A cached entry is reused while it still
    /// resolves. Otherwise a fresh action is added, tagged with CrewletCastComponent and cached,
    /// overwriting any stale entry. Returns null if the action cannot be added.
    /// </summary>
    private Entity<ActionComponent>? Copy(Entity<CrewletBrainComponent> ent, EntProtoId ability)
    {
        var brain = ent.Comp;
        if (brain.Casts.TryGetValue(ability, out var known)
            && _actions.GetAction(known, false) is { } existing)
            return existing;

        if (_actions.AddAction(ent, ability) is not { } fresh)
            return null;

        AddComp<CrewletCastComponent>(fresh);
        brain.Casts[ability] = fresh;
        return _actions.GetAction(fresh, true);
    }

    /// <summary>
    /// The target falls back to the crewlet itself when no ToolTarget is set. Event types that take
    /// neither a world nor an entity target need no aiming and pass.
    /// </summary>
    private bool Aim(Entity<CrewletBrainComponent> ent, Entity<ActionComponent> action)
    {
        var brain = ent.Comp;
        var target = brain.ToolTarget ?? ent.Owner;
        switch (_actions.GetEvent(action))
        {
            case WorldTargetActionEvent world:
                // A Floor tool action aims at the stored ToolSpot cell instead of at an entity's
                // position.
                if (brain.ToolAction == CrewletToolAction.Floor)
                {
                    if (!TryComp(action, out WorldTargetActionComponent? cell)
                        || !_actions.ValidateWorldTarget(ent, brain.ToolSpot, (action.Owner, cell)))
                        return false;
                    world.Target = brain.ToolSpot;
                    // Clearing the entity makes the event refer only to the chosen spot.
                    world.Entity = null;
                    return true;
                }
                // Other world-target actions aim at the target's coordinates, but only after those
                // coordinates pass the action's range and validity checks.
                return TryComp(action, out WorldTargetActionComponent? reach)
                       && _actions.ValidateWorldTarget(ent,
                           Transform(target).Coordinates,
                           (action.Owner, reach))
                       && _actions.SetEventTarget(action, target);
            case EntityTargetActionEvent:
                return TryComp(action, out EntityTargetActionComponent? aim)
                       && _actions.ValidateEntityTarget(ent,
                           target,
                           (action.Owner, aim))
                       && _actions.SetEventTarget(action, target);
            default:
                return true;
        }
    }

    /// <summary>
    /// The ActionAttemptEvent is raised on the action first so that listeners can cancel it.
    /// Success means the action's event came back marked Handled, not just that PerformAction was
    /// called.
    /// </summary>
    private bool Unleash(Entity<CrewletBrainComponent> ent, Entity<ActionComponent> action)
    {
        var attempt = new ActionAttemptEvent(ent);
        RaiseLocalEvent(action, ref attempt);
        if (attempt.Cancelled)
            return false;
        _actions.PerformAction(ent.Owner,
            action,
            null,
            false);
        return _actions.GetEvent(action) is { Handled: true };
    }

    /// <summary>
    /// Drops an expired, absent or dead grudge, so later ticks start clean. A live grudge only
    /// triggers once rest is over, the target is within VisionRadius and the activity is ready.
    /// </summary>
    private bool WantsRetaliate(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.RetaliationTarget is not { } target
            || now >= brain.RetaliateUntil
            || !Present(target)
            || !_mobState.IsAlive(target))
        {
            brain.RetaliationTarget = null;
            return false;
        }
        return now >= brain.RestUntil
               && DistanceTo(ent, target) <= brain.VisionRadius
               && IsReady(brain, CrewletActivity.Retaliate, now);
    }

    /// <summary>
    /// Repeats the grudge checks every tick because the target can die, leave or time out in the
    /// middle of a chase.
    /// </summary>
    private void RunRetaliate(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.RetaliationTarget is not { } target
            || now >= brain.RetaliateUntil
            || !Present(target)
            || !_mobState.IsAlive(target))
        {
            End(ent);
            return;
        }
        if (brain.Step is CrewletStep.Start)
            Approach(ent, target, brain.MeleeRange, now);
        if (brain.Step is CrewletStep.Approach)
        {
            // Moving waits for the next tick, Failed goes through Fail, and TimedOut ends quietly.
            // Any other result counts as arrival and falls through to the strike.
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
        // If the target moved beyond InteractRange after arrival, the crewlet approaches again
        // instead of swinging.
        if (DistanceTo(ent, target) > brain.InteractRange)
        {
            Approach(ent, target, brain.MeleeRange, now);
            return;
        }
        // A strike that does not go through, for example during a crewlet truce, is retried next
        // tick without ending the activity.
        if (!Strike(ent, target))
            return;
        Complain(ent, target, now);
        brain.RestUntil = now + brain.RetaliationRest;
        End(ent);
    }

    private void RunRest(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        if (ent.Comp.Step is CrewletStep.Start)
            WaitFor(ent, ent.Comp.RestUntil - now, now);
        if (now >= ent.Comp.RestUntil)
            End(ent);
    }

    /// <summary>
    /// Unlike retaliation, a punch has a deadline. Arrival opens a StrikeTimeout window in
    /// StepEnds, and the punch ends if the window passes or the victim leaves InteractRange.
    /// </summary>
    private void RunPunch(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.Step is CrewletStep.Start)
        {
            if (PickPerson(ent, false, now) is not { } victim)
            {
                End(ent);
                return;
            }
            brain.Target = victim;
            Approach(ent, victim, brain.MeleeRange, now);
        }
        if (brain.Target is not { } target || !Present(target) || !_mobState.IsAlive(target))
        {
            End(ent);
            return;
        }
        if (brain.Step is CrewletStep.Approach)
        {
            switch (Move(ent, now))
            {
                case CrewletMove.Moving:
                    return;
                case CrewletMove.Arrived:
                    brain.Step = CrewletStep.Act;
                    brain.StepEnds = now + brain.StrikeTimeout;
                    break;
                // Any move result other than Moving or Arrived, including a timeout, is treated as
                // a failure here.
                default:
                    Fail(ent, now);
                    return;
            }
        }
        if (now >= brain.StepEnds || DistanceTo(ent, target) > brain.InteractRange)
        {
            End(ent);
            return;
        }
        if (!Strike(ent, target))
            return;
        Complain(ent, target, now);
        brain.RestUntil = now + brain.PunchRest;
        End(ent);
    }

    /// <summary>
    /// Non-crewlet targets are always allowed. Crewlet fights are grouped into bouts. Example with
    /// a 5 s gap and 10 s fight time: strikes at t=0, 3, 6 and 9 share one bout started at 0. A
    /// strike at t=12 is 12 s past the start, so a truce begins and that strike is refused.
    /// </summary>
    private bool FightCrewlet(Entity<CrewletBrainComponent> ent, EntityUid other, TimeSpan now)
    {
        var brain = ent.Comp;
        if (!_crewletQuery.HasComp(other))
            return true;
        if (now < brain.CrewletTruceUntil)
            return false;
        // A pause longer than CrewletFightGap since the last crewlet strike starts a new bout.
        if (now - brain.LastCrewletFight > brain.CrewletFightGap)
            brain.CrewletFightStart = now;
        brain.LastCrewletFight = now;
        if (now - brain.CrewletFightStart < brain.CrewletFightTime)
            return true;
        brain.CrewletTruceUntil = now + brain.CrewletTruceTime;
        // When the truce starts, a grudge against another crewlet is also dropped, so retaliation
        // does not restart the fight at once.
        if (brain.RetaliationTarget is { } grudge && _crewletQuery.HasComp(grudge))
            brain.RetaliationTarget = null;
        return false;
    }

    /// <summary>
    /// Uses the held melee weapon if there is one. Otherwise the crewlet's own melee component acts
    /// as an unarmed attack, and the strike fails when neither exists. Combat mode is switched on
    /// before attacking, and shove selects a disarm instead of a light attack.
    /// </summary>
    private bool Strike(Entity<CrewletBrainComponent> ent, EntityUid target, bool shove = false)
    {
        if (!FightCrewlet(ent, target, _timing.CurTime))
            return false;
        if (!_melee.TryGetWeapon(ent, out var weapon, out var melee))
        {
            if (!TryComp(ent, out melee))
                return false;
            weapon = ent;
        }
        ent.Comp.InCombat = true;
        _combat.SetInCombatMode(ent, true);
        return shove
            ? _melee.AttemptDisarmAttack(ent, weapon, melee, target)
            : _melee.AttemptLightAttack(ent, weapon, melee, target);
    }

    private void NoticeCome(Entity<CrewletBrainComponent> ent, string message, TimeSpan now)
    {
        var brain = ent.Comp;
        // The first come word found in the message is echoed back.
        if (HeardWord(brain.ComeWords, message) is not { } heard)
            return;
        brain.Summoned = true;
        brain.StayUntil = TimeSpan.Zero;
        Echo(ent, heard, now);
        // This range check depends on the enum order: activities from Patrol up to, but not
        // including, Fetch are ended so that the summon takes effect at once.
        if (brain.Activity is >= CrewletActivity.Patrol and < CrewletActivity.Fetch)
            End(ent);
    }

    /// <summary>
    /// Staying cancels both the summon and any pending fetch, and holds the crewlet for StayTime
    /// from now.
    /// </summary>
    private void NoticeStay(Entity<CrewletBrainComponent> ent, string message, TimeSpan now)
    {
        var brain = ent.Comp;
        if (HeardWord(brain.StayWords, message) is not { } heard)
            return;
        brain.Summoned = false;
        brain.FetchItem = null;
        brain.StayUntil = now + brain.StayTime;
        Echo(ent, heard, now);
    }

    /// <summary>
    /// Each dataset entry is localized before matching. The first match in dataset order is
    /// returned, or null when no entry matches.
    /// </summary>
    private string? HeardWord(ProtoId<LocalizedDatasetPrototype> words, string message)
    {
        foreach (var word in _proto.Index(words).Values)
        {
            var loc = Loc.GetString(word);
            if (ContainsWord(message, loc))
                return loc;
        }
        return null;
    }

    private void Echo(Entity<CrewletBrainComponent> ent, string command, TimeSpan now)
    {
        // The echo is queued as PendingLine and typing runs until now plus TypingTime.
        ent.Comp.PendingLine = Loc.GetString(ent.Comp.CommandEcho, ("command", command));
        StartTyping(ent, now + ent.Comp.TypingTime);
    }

    /// <summary>
    /// Like RunRest, waits out the remaining time on entry and ends once StayUntil has passed.
    /// </summary>
    private void RunStay(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        if (ent.Comp.Step is CrewletStep.Start)
            WaitFor(ent, ent.Comp.StayUntil - now, now);
        if (now >= ent.Comp.StayUntil)
            End(ent);
    }

    /// <summary>
    /// A full-name match scores the name's length, so longer names win. A last-word-only match
    /// scores 0, but only for names with more than one word whose last word is at least
    /// MinFetchWord long. -1 means no match. Example: "blue crowbar" against "get the crowbar"
    /// fails the full name, but "crowbar" (7 characters, shorter than 12) scores 0.
    /// </summary>
    private static int FetchScore(CrewletBrainComponent brain, string message, string name)
    {
        if (ContainsWord(message, name))
            return name.Length;
        var last = LastWord(name);
        if (last.Length < brain.MinFetchWord || last.Length >= name.Length
            || !ContainsWord(message, last))
            return -1;
        return 0;
    }

    private static string LastWord(string name)
    {
        // With no space, LastIndexOf gives -1, so start is 0 and the whole name is returned.
        var start = name.LastIndexOf(' ') + 1;
        return name[start..];
    }

    /// <summary>
    /// Collects uncontained entities within FetchRange into the shared _fetchable buffer, which is
    /// cleared before and after use. The highest score wins, and ties go to the nearest item.
    /// </summary>
    private void NoticeFetch(Entity<CrewletBrainComponent> ent, string message, TimeSpan now)
    {
        var brain = ent.Comp;
        if (!IsReady(brain, CrewletActivity.Fetch, now))
            return;
        _fetchable.Clear();
        _lookup.GetEntitiesInRange(Transform(ent).Coordinates, brain.FetchRange, _fetchable, LookupFlags.Uncontained);
        EntityUid? pick = null;
        var bestScore = -1;
        var bestDist = float.PositiveInfinity;
        foreach (var item in _fetchable)
        {
            var score = FetchScore(brain, message, Name(item));
            // Skips entities with no match, blacklisted entities, and entities scoring below the
            // current best. A score of 0 can therefore win only while no full-name match has been
            // found.
            if (score < bestScore || score < 0 || _whitelist.IsWhitelistPass(brain.LootBlacklist, item))
                continue;
            var dist = DistanceTo(ent, item);
            if (score == bestScore && dist >= bestDist)
                continue;
            pick = item;
            bestScore = score;
            bestDist = dist;
        }
        _fetchable.Clear();
        if (pick is not { } fetched)
            return;
        brain.FetchItem = fetched;
        brain.FetchUntil = now + brain.FetchMemory;
        var name = Name(fetched);
        // The echo repeats whatever was actually matched: the full name for a positive score, or
        // just its last word.
        Echo(ent, bestScore > 0 ? name : LastWord(name), now);
    }

    /// <summary>
    /// A fetch request is forgotten after FetchMemory, or if the item is gone or inside a
    /// container. While the crewlet's hand is full, the request waits without being dropped. On
    /// success the item moves to Candidate and FetchItem is cleared, so each request fires only
    /// once.
    /// </summary>
    private bool WantsFetch(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        if (brain.FetchItem is not { } item)
            return false;
        if (now >= brain.FetchUntil || !Present(item) || _container.IsEntityInContainer(item))
        {
            brain.FetchItem = null;
            return false;
        }
        if (HeldItem(ent) != null || !IsReady(brain, CrewletActivity.Fetch, now))
            return false;
        brain.Candidate = item;
        brain.FetchItem = null;
        return true;
    }

    private void RunFetch(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        var brain = ent.Comp;
        // An item that was picked up or stored by someone else ends the fetch.
        if (brain.Target is not { } item || _container.IsEntityInContainer(item))
        {
            End(ent);
            return;
        }
        if (brain.Step is CrewletStep.Start)
        {
            Point(ent, item);
            Begin(ent, item, brain.MeleeRange, now);
        }

        // Reach returning false means the crewlet is still on its way.
        if (!Reach(ent, now, out _))
            return;
        Interact(ent, item);
        // Only an item that actually ended up in hand is marked as a gift for the known owner.
        if (_hands.IsHolding(ent.Owner, item))
            brain.GiftRecipient = brain.KnownOwner;
        End(ent);
    }

    public override void Initialize()
    {
        base.Initialize();
        // Running after NPC steering and before physics lets Update turn this tick's sprint input
        // into walking before physics moves the body.
        UpdatesAfter.Add(typeof(NPCSteeringSystem));
        UpdatesBefore.Add(typeof(SharedPhysicsSystem));
        InitializeReactions();
        InitializeMerge();
        InitializeCasting();
        SubscribeLocalEvent<CrewletBrainComponent, MindAddedMessage>(OnMindAdded);
        _anomalyQuery = GetEntityQuery<AnomalyComponent>();
        _climbableQuery = GetEntityQuery<ClimbableComponent>();
        _crewletQuery = GetEntityQuery<CrewletComponent>();
        _doorQuery = GetEntityQuery<DoorComponent>();
        _edibleQuery = GetEntityQuery<EdibleComponent>();
        _hornQuery = GetEntityQuery<EmitSoundOnUseComponent>();
        _entityStorageQuery = GetEntityQuery<EntityStorageComponent>();
        _ghostQuery = GetEntityQuery<GhostComponent>();
        _humanoidQuery = GetEntityQuery<HumanoidAppearanceComponent>();
        _popupQuery = GetEntityQuery<InteractionPopupComponent>();
        _itemQuery = GetEntityQuery<ItemComponent>();
        _mobStateQuery = GetEntityQuery<MobStateComponent>();
        _ownerQuery = GetEntityQuery<CrewletOwnerComponent>();
        _steeringQuery = GetEntityQuery<NPCSteeringComponent>();
        _puddleQuery = GetEntityQuery<PuddleComponent>();
        _sleepingQuery = GetEntityQuery<SleepingComponent>();
        _strapQuery = GetEntityQuery<StrapComponent>();
        _vendingQuery = GetEntityQuery<VendingMachineComponent>();
        _virtualItemQuery = GetEntityQuery<VirtualItemComponent>();
        _wallMountQuery = GetEntityQuery<WallMountComponent>();
    }

    public override void Shutdown()
    {
        base.Shutdown();
        CommandBinds.Unregister<CrewletBrainSystem>();
    }

    /// <summary>
    /// For crewlets that are not sprinting, the sprint input is moved into walk input and the
    /// sprint input is zeroed, so steering-driven movement happens at walking pace.
    /// </summary>
    public override void Update(float frameTime)
    {
        base.Update(frameTime);
        var query = EntityQueryEnumerator<NPCSteeringComponent, CrewletBrainComponent, InputMoverComponent>();
        while (query.MoveNext(out _, out _, out _, out var mover))
        {
            if (mover.Sprinting)
                continue;
            mover.CurTickWalkMovement = mover.CurTickSprintMovement;
            mover.CurTickSprintMovement = Vector2.Zero;
        }
    }

    public void StartThinking(EntityUid uid)
    {
        if (!TryComp(uid, out CrewletBrainComponent? brain))
            return;
        var now = _timing.CurTime;
        brain.Active = true;
        brain.Activity = CrewletActivity.None;
        brain.Step = CrewletStep.Start;
        brain.Target = null;
        // Each timer's first firing is randomized within its interval, so crewlets that start
        // together do not scan or speak in lockstep.
        brain.NextScan = now + _random.Next(brain.ScanInterval);
        brain.NextVocalize = now + _random.Next(brain.MinVocalizeInterval, brain.MaxVocalizeInterval);
        brain.NextTypingRoll = now + _random.Next(brain.TypingRollInterval);
        brain.NextWakeRoll = now + _random.Next(brain.WakeRollInterval);
    }

    public void Think(EntityUid uid)
    {
        if (!TryComp(uid, out CrewletBrainComponent? brain) || !brain.Active)
            return;
        var ent = new Entity<CrewletBrainComponent>(uid, brain);
        var now = _timing.CurTime;
        // Tracking, perception, watches and speech update state before Choose, so each decision
        // and the Run call that follows use this tick's information.
        TrackOwner(ent, now);
        MatchGait(ent);
        Perceive(ent, now);
        UpdateWatches(ent, now);
        UpdateSpeech(ent, now);
        UpdateParrot(ent, now);
        RollWake(ent, now);
        Choose(ent, now);
        Run(ent, now);
    }

    /// <summary>
    /// Once a mind takes control of the body, the AI stops.
    /// </summary>
    private void OnMindAdded(Entity<CrewletBrainComponent> ent, ref MindAddedMessage args)
    {
        StopThinking(ent);
    }

    /// <summary>
    /// Ends the current activity, stops walking and typing, and drops any queued line before
    /// marking the brain inactive. An already inactive brain is left alone.
    /// </summary>
    public void StopThinking(EntityUid uid)
    {
        if (!TryComp(uid, out CrewletBrainComponent? brain) || !brain.Active)
            return;
        var ent = new Entity<CrewletBrainComponent>(uid, brain);
        End(ent);
        SetWalking(uid, false);
        StopTyping(ent);
        brain.PendingLine = null;
        brain.Active = false;
    }

    private void Choose(Entity<CrewletBrainComponent> ent, TimeSpan now)
    {
        // A changed trigger result switches activity immediately. Wander is used only when both
        // the trigger result and the current activity are None.
        var next = Triggered(ent, now);
        if (next != ent.Comp.Activity)
        {
            Switch(ent, next, now);
            return;
        }
        if (next == CrewletActivity.None)
            Switch(ent, CrewletActivity.Wander, now);
    }
}
