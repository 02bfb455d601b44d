/*
 * Runs the rules of a billiards table that both client and server share: who sits at the table,
 * whose turn it is, aiming, shooting, and loading balls through an item slot. Interface messages,
 * item slot attempts and drag-drop events all arrive as subscriptions, and each handler checks one
 * of the Can* predicates before it changes the BilliardsTableComponent. A shot only sets the
 * velocity and the ShotEnd deadline; the simulation and the UI refresh are left to subclasses
 * through the virtual UpdateUi and ShotSeconds. Ball loading is tracked across two events: the
 * insert attempt records the ball and its user in _loading, and the insert message then reads that
 * record and clears it.
 */
using System.Linq;
using System.Numerics;
using Content.Omu.Common.Billiards;
using Content.Shared.Climbing.Systems;
using Content.Shared.Containers.ItemSlots;
using Content.Shared.DragDrop;
using Content.Shared.Hands;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.IdentityManagement;
using Content.Shared.Interaction;
using Content.Shared.Item.ItemToggle;
using Content.Shared.Mobs.Components;
using Content.Shared.Mobs.Systems;
using Content.Shared.Popups;
using Content.Shared.Random.Helpers;
using Content.Shared.SSDIndicator;
using Content.Shared.Verbs;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Omu.Shared.Billiards;

/// <summary>
/// Shared billiards table rules: seats, turns, aiming, shots and loading balls.
/// </summary>
public abstract class SharedBilliardsTableSystem : EntitySystem
{
    /// <summary>
    /// The lowest accepted shot strength on the 0 to 1 scale. Weaker shots are rejected, and a
    /// scattered break is clamped back up to this value.
    /// </summary>
    public const float MinShotPower = 0.03f;
    /// <summary>
    /// Aim vectors shorter than this are rejected, so a direction is never normalised from a
    /// near-zero length.
    /// </summary>
    private const float MinAimLength = 0.001f;

    [Dependency] protected readonly IGameTiming Timing = default!;
    [Dependency] protected readonly SharedUserInterfaceSystem UserInterface = default!;
    [Dependency] protected readonly SharedPopupSystem Popup = default!;
    [Dependency] protected readonly ItemSlotsSystem ItemSlots = default!;
    [Dependency] private readonly IPrototypeManager _prototype = default!;
    [Dependency] private readonly Robust.Shared.Audio.Systems.SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedHandsSystem _hands = default!;
    [Dependency] private readonly ItemToggleSystem _toggle = default!;
    [Dependency] private readonly SharedTransformSystem _transform = default!;
    [Dependency] private readonly MobStateSystem _mobState = default!;

    /// <summary>
    /// Caches, per prototype id, the ids returned by EnumerateAllParents for that prototype. The
    /// cache is cleared whenever entity prototypes are reloaded.
    /// </summary>
    private readonly Dictionary<EntProtoId, List<EntProtoId>> _ancestry = new();
    /// <summary>
    /// Set by a successful ball-slot insert attempt and consumed by OnBallInserted. Because this is
    /// one field for the whole system rather than one per table, the two events must follow each
    /// other for the same ball.
    /// </summary>
    private (EntityUid Ball, EntityUid? User) _loading;

    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<BilliardsTableComponent, MapInitEvent>(OnMapInit);
        // Runs after ItemSlotsSystem, so an item the slot already took arrives with Handled set
        // and does not open the UI.
        SubscribeLocalEvent<BilliardsTableComponent, InteractUsingEvent>(OnInteractUsing, after: [typeof(ItemSlotsSystem)]);
        SubscribeLocalEvent<BilliardsTableComponent, ItemSlotInsertAttemptEvent>(OnBallInsertAttempt);
        SubscribeLocalEvent<BilliardsTableComponent, ItemSlotEjectAttemptEvent>(OnBallEjectAttempt);
        SubscribeLocalEvent<BilliardsTableComponent, EntInsertedIntoContainerMessage>(OnBallInserted);
        SubscribeLocalEvent<BilliardsTableComponent, CanDropTargetEvent>(OnCanDropBall, after: [typeof(ClimbSystem)]);
        SubscribeLocalEvent<BilliardsTableComponent, DragDropTargetEvent>(OnDropBall, after: [typeof(ClimbSystem)]);
        SubscribeLocalEvent<PrototypesReloadedEventArgs>(OnPrototypesReloaded);
        Subs.BuiEvents<BilliardsTableComponent>(BilliardsUiKey.Key, subs =>
        {
            subs.Event<BoundUIClosedEvent>(OnUiClosed);
            subs.Event<BilliardsAimMessage>(OnAim);
            subs.Event<BilliardsShootMessage>(OnShoot);
            subs.Event<BilliardsPlaceCueMessage>(OnPlaceCue);
            subs.Event<BilliardsNewGameMessage>(OnNewGame);
            subs.Event<BilliardsJoinMessage>(OnJoin);
            subs.Event<BilliardsLeaveMessage>(OnLeave);
            subs.Event<BilliardsSkipMessage>(OnSkip);
        });
    }

    /// <summary>
    /// Counts every unpocketed ball except the first entry in Balls.
    /// </summary>
    public static int ObjectBallsLeft(BilliardsTableComponent table) =>
        table.Balls.Skip(1).Count(ball => !ball.Pocketed);

    /// <summary>
    /// Freeplay, TimeAttack and any other mode fall to 0 seats, so no one can join them.
    /// </summary>
    public static int PlayerLimit(BilliardsMode mode) => mode switch
    {
        BilliardsMode.Casual or BilliardsMode.Killer => 8,
        BilliardsMode.SolidsStripes => 2,
        BilliardsMode.FewestShots => 1,
        _ => 0,
    };

    public string FinishMessage(BilliardsTableComponent table)
    {
        // A Winner outside the seat list, such as -1 or an index left after seats changed, counts
        // as no winner. The message then depends only on the mode.
        if (table.Winner < 0 || table.Winner >= table.Players.Count)
        {
            return Loc.GetString(table.Mode switch
            {
                BilliardsMode.Casual => "billiards-finish-tie",
                BilliardsMode.FewestShots => "billiards-finish-scratched",
                _ => "billiards-finish-game-over",
            });
        }

        // In FewestShots the winner's Score holds the shots taken, so it is reported as the shot
        // count.
        var winner = table.Players[table.Winner];
        return table.Mode switch
        {
            BilliardsMode.Casual =>
                Loc.GetString("billiards-finish-casual", ("player", winner.Name), ("score", winner.Score)),
            BilliardsMode.SolidsStripes =>
                Loc.GetString("billiards-finish-rack", ("player", winner.Name)),
            BilliardsMode.Killer =>
                Loc.GetString("billiards-finish-killer", ("player", winner.Name)),
            _ =>
                Loc.GetString("billiards-finish-cleared", ("shots", winner.Score)),
        };
    }

    /// <summary>
    /// A item carrying BilliardsCueComponent is returned at once, even if TryGetCueTip would refuse
    /// it. Other items are only a fallback, and the first held item that yields a tip is the one
    /// kept.
    /// </summary>
    public EntityUid? HeldCue(BilliardsTableComponent table, EntityUid user)
    {
        EntityUid? fallback = null;
        foreach (var item in _hands.EnumerateHeld(user))
        {
            if (HasComp<BilliardsCueComponent>(item))
                return item;

            // This family needs a usable tip, not just an item with the right name.
            if (fallback is null && TryGetCueTip(table, item, out _))
                fallback = item;
        }

        return fallback;
    }

    public bool CanShoot(Entity<BilliardsTableComponent> ent, EntityUid user)
    {
        var table = ent.Comp;
        // Shooting needs a full rack of 16 balls, no shot running and a cue in hand. Freeplay
        // and TimeAttack, which has no seats, ignore seats and turns.
        if (table.ShotEnd is not null || table.Balls.Count != BilliardsSimulation.BallCount || HeldCue(table, user) is null)
            return false;
        // Turn-based modes also need an unfinished game and the user's seat index equal to Turn. A
        // user with no seat has index -1, so that user never matches.
        return table.Mode is BilliardsMode.Freeplay or BilliardsMode.TimeAttack ||
            table.Mode != BilliardsMode.Freeplay && !table.Finished && PlayerIndex(table, user) == table.Turn;
    }

    public bool IsAiming(Entity<BilliardsTableComponent> ent) =>
        ent.Comp.Aimer is { } user && CanShoot(ent, user);

    /// <summary>
    /// Whether the user may rack a new game: no shot running, a cue in hand, and the table
    /// empty, already theirs, or left idle.
    /// </summary>
    public bool CanStartGame(Entity<BilliardsTableComponent> ent, EntityUid user)
    {
        var table = ent.Comp;
        return table.ShotEnd is null && HeldCue(table, user) is not null &&
            (table.Players.Count == 0 || IsPlaying(table, user) || IsIdle(table));
    }

    /// <summary>
    /// Example: with IdleReset at 5 minutes and LastActivity 6 minutes ago, the table is idle, so
    /// CanStartGame lets anyone rack over the current players.
    /// </summary>
    public bool IsIdle(BilliardsTableComponent table) => Timing.CurTime - table.LastActivity >= table.IdleReset;

    public bool CanJoin(Entity<BilliardsTableComponent> ent, EntityUid user)
    {
        var table = ent.Comp;
        // A user already seated is refused even when seats are free, which keeps each entity in at
        // most one seat.
        return table.Players.Count < PlayerLimit(table.Mode) && HeldCue(table, user) is { } &&
            !IsPlaying(table, user);
    }

    public bool CanLeave(Entity<BilliardsTableComponent> ent, EntityUid user) =>
        ent.Comp.ShotEnd is null && IsPlaying(ent.Comp, user);

    public bool CanSkip(Entity<BilliardsTableComponent> ent, EntityUid user)
    {
        var table = ent.Comp;
        var index = PlayerIndex(table, user);
        // The skipper must be seated but must not be the player whose turn it is. The bounds check
        // guards the Players[Turn] lookup below.
        if (table.ShotEnd is not null || index < 0 || index == table.Turn ||
            table.Turn >= table.Players.Count)
        {
            return false;
        }

        // A deleted entity in the turn seat should be skippable.
        if (!TryGetEntity(table.Players[table.Turn].Entity, out var turnUser))
            return true;
        // Otherwise the turn holder can be skipped if they are out of AbsentRange of the table,
        // incapacitated, or marked SSD.
        return !_transform.InRange(ent.Owner, turnUser.Value, table.AbsentRange) ||
            _mobState.IsIncapacitated(turnUser.Value) ||
            TryComp<SSDIndicatorComponent>(turnUser.Value, out var ssd) && ssd.IsSSD;
    }

    /// <summary>
    /// The loop makes at most one pass around the table. In Killer it passes over seats with no
    /// lives left; for example, scores [2,0,1] with Turn 0 move to seat 1, then stop at seat 2. If
    /// no one has lives, the loop ends back at the starting seat. If there are no players, the loop
    /// does not run.
    /// </summary>
    protected static void AdvanceTurn(BilliardsTableComponent table)
    {
        for (var i = 0; i < table.Players.Count; i++)
        {
            table.Turn = (table.Turn + 1) % table.Players.Count;
            if (table.Mode != BilliardsMode.Killer || table.Players[table.Turn].Score > 0)
                break;
        }
    }

    /// <summary>
    /// Sets Finished and Winner before building the popup, because FinishMessage reads Winner.
    /// </summary>
    protected void Finish(Entity<BilliardsTableComponent> ent, int winner, EntityUid? user = null)
    {
        ent.Comp.Finished = true;
        ent.Comp.Winner = winner;
        Popup.PopupPredicted(FinishMessage(ent.Comp), ent, user);
    }

    /// <summary>
    /// The Killer game continues while two or more players have lives, or while a lone player still
    /// has lives. With no one alive, FindIndex gives -1, which FinishMessage reports as game over.
    /// With one survivor among several players, that survivor wins.
    /// </summary>
    protected bool TryFinishKiller(Entity<BilliardsTableComponent> ent, EntityUid? user = null)
    {
        var players = ent.Comp.Players;
        var living = players.Count(player => player.Score > 0);
        if (living > 1 || living == 1 && players.Count == 1)
            return false;
        Finish(ent, players.FindIndex(player => player.Score > 0), user);
        return true;
    }

    protected virtual void UpdateUi(Entity<BilliardsTableComponent> ent)
    {
    }

    // How long a shot runs before the table settles.
    protected virtual float ShotSeconds(BilliardsTableComponent table) => 20.000002f;

    /// <summary>
    /// The seed mixes the current tick, the table's net id and the user's net id (0 when there is
    /// no user). Anything computing it for the same tick, table and user therefore draws the same
    /// numbers.
    /// </summary>
    protected System.Random TableRandom(EntityUid table, EntityUid? user = null) => new(
        SharedRandomExtensions.HashCodeCombine(new[]
        {
            (int)Timing.CurTick.Value,
            GetNetEntity(table).Id,
            GetNetEntity(user)?.Id ?? 0,
        }));

    /// <summary>
    /// Items with BilliardsCueComponent use the component's tip and succeed unless DrawStick is
    /// set. Other items are matched through their prototype ancestry against the table's CueTips,
    /// and the first id in ancestry order that has an entry wins.
    /// </summary>
    protected bool TryGetCueTip(BilliardsTableComponent table, EntityUid item, out Angle tip)
    {
        if (TryComp<BilliardsCueComponent>(item, out var cue))
        {
            tip = cue.Tip;
            return !cue.DrawStick;
        }

        tip = Angle.Zero;
        var ids = Ancestry(item);
        // A cue that has to be switched on gives no tip while it is off.
        var activated = _toggle.IsActivated(item);
        // If any ancestor is listed in ActivatedCues, an item that is toggled off fails here, even
        // when CueTips has an entry for it.
        if (!activated && ids.Any(table.ActivatedCues.Contains))
            return false;

        foreach (var id in ids)
        {
            if (table.CueTips.TryGetValue(id, out tip))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the sound of the first ancestry id found in BallSounds, or null when none of them is
    /// listed.
    /// </summary>
    protected Robust.Shared.Audio.SoundSpecifier? ListedBallSound(BilliardsTableComponent table, EntityUid item)
    {
        foreach (var id in Ancestry(item))
        {
            if (table.BallSounds.TryGetValue(id, out var sound))
                return sound;
        }

        return null;
    }

    private bool IsListed(EntityUid item, List<EntProtoId> ids) => Ancestry(item).Any(ids.Contains);

    private List<EntProtoId> Ancestry(EntityUid item)
    {
        // An entity with no prototype gets an empty list, which is not cached, so it matches no
        // cue, ball or sound list.
        if (MetaData(item).EntityPrototype is not { } prototype)
            return [];
        if (_ancestry.TryGetValue(prototype.ID, out var cached))
            return cached;

        cached = [.. _prototype.EnumerateAllParents<EntityPrototype>(prototype.ID, true).Select(parent => new EntProtoId(parent.Item1))];
        _ancestry[prototype.ID] = cached;
        return cached;
    }

    /// <summary>
    /// Example: direction (3,4) with power 1.5 gives aim (0.6,0.8) and strength 1. The division
    /// runs before the checks, so a zero vector yields a NaN aim, and callers must discard outputs
    /// when this returns false. A NaN power stays NaN through Clamp and fails the finite check.
    /// </summary>
    private static bool TryReadAim(Vector2 direction, float power, out Vector2 aim, out float strength)
    {
        var length = direction.Length();
        aim = direction / length;
        strength = Math.Clamp(power, 0f, 1f);
        return float.IsFinite(length) && length >= MinAimLength && float.IsFinite(strength);
    }

    /// <summary>
    /// Killer seats start with KillerLives as their score. Every other mode starts at 0.
    /// </summary>
    private static int StartingScore(BilliardsTableComponent table, BilliardsMode mode) =>
        mode == BilliardsMode.Killer ? table.KillerLives : 0;

    private int PlayerIndex(BilliardsTableComponent table, EntityUid user)
    {
        var netUser = GetNetEntity(user);
        return table.Players.FindIndex(player => player.Entity == netUser);
    }

    private bool IsPlaying(BilliardsTableComponent table, EntityUid user) => PlayerIndex(table, user) >= 0;

    private void OnMapInit(Entity<BilliardsTableComponent> ent, ref MapInitEvent args)
    {
        // A full rack that was mapped or saved is kept as it is.
        if (ent.Comp.Balls.Count == BilliardsSimulation.BallCount)
            return;
        // Any partial or empty ball list is replaced by a fresh rack seeded from the table alone.
        ent.Comp.Balls = BilliardsSimulation.Rack(TableRandom(ent));
        Dirty(ent);
    }

    private void OnPrototypesReloaded(PrototypesReloadedEventArgs args)
    {
        // Entity parents may have changed, so the cached ancestry is dropped.
        if (args.WasModified<EntityPrototype>())
            _ancestry.Clear();
    }

    private void OnInteractUsing(Entity<BilliardsTableComponent> ent, ref InteractUsingEvent args)
    {
        if (args.Handled)
        {
            return;
        }

        // Clicking the table with the ball that is already in the slot is consumed here, so
        // neither the UI nor anything else reacts to it.
        if (args.Used == ItemSlots.GetItemOrNull(ent, ent.Comp.BallSlot))
        {
            args.Handled = true;
            return;
        }

        if (!HasComp<BilliardsCueComponent>(args.Used) && !TryGetCueTip(ent.Comp, args.Used, out _))
        {
            return;
        }

        // Only a cue component or an item that yields a tip opens the table UI.
        UserInterface.TryOpenUi(ent.Owner, BilliardsUiKey.Key, args.User);
        args.Handled = true;
    }

    private void OnBallInsertAttempt(Entity<BilliardsTableComponent> ent, ref ItemSlotInsertAttemptEvent args)
    {
        if (args.Slot.ID != ent.Comp.BallSlot)
            return;
        // Only balls go in, and never while a shot is running.
        if (ent.Comp.ShotEnd is not null ||
            !HasComp<BilliardsCueBallComponent>(args.Item) && !IsListed(args.Item, ent.Comp.BallItems))
        {
            args.Cancelled = true;
            return;
        }
        // Recorded only for allowed inserts into the ball slot, so OnBallInserted can credit this
        // user as Loader.
        _loading = (args.Item, args.User);
    }

    private void OnBallEjectAttempt(Entity<BilliardsTableComponent> ent, ref ItemSlotEjectAttemptEvent args)
    {
        // No ball leaves while a shot is running.
        if (args.Slot.ID == ent.Comp.BallSlot && ent.Comp.ShotEnd is not null)
            args.Cancelled = true;
    }

    private void OnCanDropBall(Entity<BilliardsTableComponent> ent, ref CanDropTargetEvent args)
    {
        // Lets a dragged item be dropped on the table only when the ball slot would accept it from
        // this user. Otherwise the event stays unhandled for other handlers.
        if (args.Handled ||
            !ItemSlots.TryGetSlot(ent, ent.Comp.BallSlot, out var slot) ||
            !ItemSlots.CanInsert(ent, args.Dragged, args.User, slot))
        {
            return;
        }

        args.CanDrop = true;
        args.Handled = true;
    }

    private void OnDropBall(Entity<BilliardsTableComponent> ent, ref DragDropTargetEvent args)
    {
        if (args.Handled)
            return;

        args.Handled = ItemSlots.TryInsert(ent, ent.Comp.BallSlot, args.Dragged, args.User);
    }

    private void OnBallInserted(Entity<BilliardsTableComponent> ent, ref EntInsertedIntoContainerMessage args)
    {
        // Only the ball slot matters here.
        if (args.Container.ID != ent.Comp.BallSlot)
            return;

        // Remember who loaded the ball, if the insert attempt recorded one.
        ent.Comp.Loader = _loading.Ball == args.Entity ? _loading.User : null;
        // Cleared after every ball-slot insert, so a stale record cannot credit a later ball to
        // the wrong loader.
        _loading = default;
    }

    private void OnUiClosed(Entity<BilliardsTableComponent> ent, ref BoundUIClosedEvent args)
    {
        // Another viewer closing the window leaves the current aimer untouched.
        if (ent.Comp.Aimer != args.Actor)
        {
            return;
        }

        ent.Comp.Aimer = null;
        DirtyField(ent.Owner, ent.Comp, nameof(BilliardsTableComponent.Aimer));
    }

    private void OnAim(Entity<BilliardsTableComponent> ent, ref BilliardsAimMessage args)
    {
        // Aiming needs the same rights as shooting, and a bad direction or power leaves the stored
        // aim unchanged.
        if (!CanShoot(ent, args.Actor) || !TryReadAim(args.Direction, args.Power, out var aim, out var strength))
            return;

        ent.Comp.Aimer = args.Actor;
        ent.Comp.AimDirection = aim;
        ent.Comp.AimPower = strength;
        ent.Comp.LastActivity = Timing.CurTime;
        // Only these four fields are marked dirty, not the whole component, since aim updates can
        // arrive often.
        DirtyFields(ent.Owner, ent.Comp, null,
            "Aimer", "AimDirection", "AimPower", "LastActivity");
        UpdateUi(ent);
    }

    private void OnPlaceCue(Entity<BilliardsTableComponent> ent, ref BilliardsPlaceCueMessage args)
    {
        var table = ent.Comp;
        // Placement is allowed only while the shooter holds ball in hand, the position is finite,
        // and BilliardsSimulation.CanPlace accepts the spot against the current balls.
        if (!table.BallInHand || !CanShoot(ent, args.Actor) ||
            !float.IsFinite(args.Position.X) || !float.IsFinite(args.Position.Y) ||
            !BilliardsSimulation.CanPlace(table.Balls, args.Position))
        {
            return;
        }

        // Writing the cue ball's entry also marks it unpocketed, which returns a pocketed cue ball
        // to the table.
        table.Balls[BilliardsSimulation.CueBall] = new BilliardsBall(args.Position, false);
        table.LastActivity = Timing.CurTime;
        DirtyFields(ent.Owner, table, null, nameof(table.Balls), nameof(table.LastActivity));
        UpdateUi(ent);
    }

    private void OnShoot(Entity<BilliardsTableComponent> ent, ref BilliardsShootMessage args)
    {
        if (!CanShoot(ent, args.Actor) || !TryReadAim(args.Direction, args.Power, out var aim, out var strength) ||
            strength < MinShotPower)
        {
            return;
        }

        var table = ent.Comp;
        // AwaitingBreak is read here but not cleared. It stays set until something else resets it.
        if (table.AwaitingBreak)
        {
            var random = TableRandom(ent, args.Actor);
            // The break scatters aim and power a little.
            aim = new Angle(table.BreakAimSpread * random.NextFloat(-1f, 1f)).RotateVec(aim);
            // Example: strength 0.8 with BreakPowerSpread 0.1 becomes a value from 0.72 to 0.88,
            // always clamped into the MinShotPower to 1 range.
            strength = Math.Clamp(
                strength * (1f + random.NextFloat(-table.BreakPowerSpread, table.BreakPowerSpread)),
                MinShotPower, 1f);
        }
        table.ShotVelocity = aim * (strength * BilliardsSimulation.MaxSpeed);
        table.Shots++;
        table.Shooter = args.Actor;
        table.Aimer = null;
        table.AimPower = 0f;
        table.BallInHand = false;
        table.ShotStart = Timing.CurTime;
        table.LastActivity = Timing.CurTime;
        // Setting ShotEnd is what blocks CanShoot, CanLeave, CanSkip, CanStartGame and the ball
        // slot until the shot is settled.
        table.ShotEnd = Timing.CurTime + TimeSpan.FromSeconds(ShotSeconds(table));
        Dirty(ent);
        _audio.PlayPredicted(table.StrikeSound, ent, args.Actor);
        UpdateUi(ent);
    }

    private void OnNewGame(Entity<BilliardsTableComponent> ent, ref BilliardsNewGameMessage args)
    {
        // Enum.IsDefined rejects mode values outside the enum, and Freeplay cannot be chosen as a
        // new game.
        if (!CanStartGame(ent, args.Actor) || !Enum.IsDefined(args.Mode) || args.Mode == BilliardsMode.Freeplay)
            return;

        var table = ent.Comp;
        var limit = PlayerLimit(args.Mode);
        var starter = PlayerIndex(table, args.Actor);
        // A starter with no seat clears the table, so they start alone with no seat of their own.
        // They must join to take a seat.
        if (starter < 0)
        {
            table.Players.Clear();
        }
        else if (limit > 0 && starter >= limit)
        {
            // Keep the starter inside the seat limit.
            var player = table.Players[starter];
            // Example: in SolidsStripes (limit 2), a starter at seat 5 moves to seat 1 and the
            // trim below keeps seats 0 and 1. A starter already below the limit keeps their seat.
            table.Players.RemoveAt(starter);
            table.Players.Insert(limit - 1, player);
        }
        // In TimeAttack the limit is 0, so every seat is removed.
        if (table.Players.Count > limit)
            table.Players.RemoveRange(limit, table.Players.Count - limit);
        for (var i = 0; i < table.Players.Count; i++)
        {
            var player = table.Players[i];
            // Every remaining seat is reset to the new mode's starting score. The mode passed in
            // is used because table.Mode is only updated below.
            player = player with { Score = StartingScore(table, args.Mode) };
            table.Players[i] = player;
        }
        table.Mode = args.Mode;
        table.Turn = 0;
        table.Aimer = null;
        table.BallInHand = false;
        table.SolidsPlayer = -1;
        table.Finished = false;
        table.Winner = -1;
        table.LastActivity = Timing.CurTime;
        table.Balls = BilliardsSimulation.Rack(TableRandom(ent, args.Actor));
        table.AwaitingBreak = true;
        Dirty(ent);
        UpdateUi(ent);
    }

    private void OnJoin(Entity<BilliardsTableComponent> ent, ref BilliardsJoinMessage args)
    {
        if (!CanJoin(ent, args.Actor))
            return;
        var table = ent.Comp;
        var name = Identity.Name(args.Actor, EntityManager);
        // The stored name is the actor's identity name at the moment of joining.
        table.Players.Add(new BilliardsPlayer(GetNetEntity(args.Actor), name, StartingScore(table, table.Mode)));
        table.LastActivity = Timing.CurTime;
        Dirty(ent);
        UpdateUi(ent);
    }

    private void OnLeave(Entity<BilliardsTableComponent> ent, ref BilliardsLeaveMessage args)
    {
        if (!CanLeave(ent, args.Actor))
        {
            return;
        }

        var table = ent.Comp;
        var index = PlayerIndex(table, args.Actor);
        // CanLeave has already confirmed the seat, so index is never -1 here.
        table.Players.RemoveAt(index);
        table.LastActivity = Timing.CurTime;
        // The indexes that follow are shifted so they keep pointing at the same people. Example:
        // seats [A,B,C] with Turn 2 (C); A leaves, and Turn becomes 1, still C. If the seat in
        // turn was the last one, Turn wraps to 0.
        if (index < table.Turn)
            table.Turn--;
        if (table.Turn >= table.Players.Count)
            table.Turn = 0;
        // A departing winner leaves no winner, which FinishMessage then reports as a tie or game
        // over.
        if (index < table.Winner)
            table.Winner--;
        else if (index == table.Winner)
            table.Winner = -1;
        if (index < table.SolidsPlayer)
            table.SolidsPlayer--;
        else if (index == table.SolidsPlayer)
            table.SolidsPlayer = table.Players.Count;
        // In an unfinished Killer game, a departure can leave one survivor, who wins. If the game
        // continues and the seat now in turn has no lives, play moves on to the next seat that has
        // lives.
        if (table.Mode == BilliardsMode.Killer && !table.Finished && table.Players.Count > 0 &&
            !TryFinishKiller(ent, args.Actor) && table.Players[table.Turn].Score <= 0)
        {
            AdvanceTurn(table);
        }
        Dirty(ent);
        UpdateUi(ent);
    }

    private void OnSkip(Entity<BilliardsTableComponent> ent, ref BilliardsSkipMessage args)
    {
        if (!CanSkip(ent, args.Actor))
        {
            return;
        }

        // Skipping uses the same rotation as a normal turn change, so in Killer it also passes
        // over seats with no lives.
        AdvanceTurn(ent.Comp);
        ent.Comp.LastActivity = Timing.CurTime;
        Dirty(ent);
        UpdateUi(ent);
    }
}
