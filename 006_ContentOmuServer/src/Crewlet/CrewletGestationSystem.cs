/*
 * Keeps a ledger of who put gestation reagents into a humanoid's blood and turns that ledger, or a
 * used seed item, into timed crewlet hatches. A blood-solution change is credited to the injector
 * recorded by the before-inject handler in the same tick, or else to the host. A rise in reagent
 * total is appended to the ledger and a fall is taken from its oldest entries. When the reagent
 * effect calls Trigger with a dose the blood can cover, the system removes the gestation reagents,
 * clears the ledger and seeds a hatch owned by whoever delivered the blood at that dose offset.
 * Update then moves each hatch through omen, warning and hatch stages, all timed from its OmenAt.
 */
using System.Linq;
using System.Numerics;
using Content.Velrivo.Maths.FixedPoint;
using Content.Omu.Shared.Crewlet;
using Content.Omu.Shared.EntityEffects.Effects;
using Content.Server.Administration.Logs;
using Content.Server.Chat.Managers;
using Content.Shared.Administration.Logs;
using Content.Shared.Body.Components;
using Content.Shared.Chat;
using Content.Shared.Chemistry.Components;
using Content.Shared.Chemistry.EntitySystems;
using Content.Shared.Chemistry.Events;
using Content.Shared.Chemistry.Reagent;
using Content.Shared.Database;
using Content.Shared.DoAfter;
using Content.Shared.Humanoid;
using Content.Shared.IdentityManagement;
using Content.Shared.Interaction;
using Content.Shared.Popups;
using Content.Shared.Whitelist;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Map;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// Tracks gestation reagents in a humanoid host's blood, recording who delivered each portion.
/// Seeded hatches go through an omen and a warning before the crewlet hatches.
/// </summary>
public sealed class CrewletGestationSystem : EntitySystem
{
    [Dependency] private readonly IAdminLogManager _adminLog = default!;
    [Dependency] private readonly IChatManager _chat = default!;
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly IPrototypeManager _proto = default!;
    [Dependency] private readonly CrewletSystem _crewlet = default!;
    [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly SharedDoAfterSystem _doAfter = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;
    [Dependency] private readonly SharedSolutionContainerSystem _solutions = default!;
    [Dependency] private readonly SharedTransformSystem _transform = default!;

    /// <summary>
    /// Holds the IDs of every reagent prototype whose metabolism includes a
    /// CrewletGestationEntityEffect. It is rebuilt at startup and again whenever reagent prototypes
    /// are reloaded.
    /// </summary>
    private readonly HashSet<string> _reagents = [];
    private EntityQuery<HumanoidAppearanceComponent> _humanoidQuery;
    /// <summary>
    /// Holds the last uncancelled injection. Deliverer only uses it when both the host and the tick
    /// match, so a record left over from an earlier tick falls back to the host.
    /// </summary>
    private (EntityUid Host, EntityUid User, GameTick Tick) _injection;

    public override void Initialize()
    {
        base.Initialize();
        _humanoidQuery = GetEntityQuery<HumanoidAppearanceComponent>();

        SubscribeLocalEvent<BloodstreamComponent, TargetBeforeInjectEvent>(OnBeforeInject);
        SubscribeLocalEvent<BloodstreamComponent, SolutionContainerChangedEvent>(OnBloodChanged);
        SubscribeLocalEvent<CrewletGestationComponent, EntityUnpausedEvent>(OnUnpaused);
        SubscribeLocalEvent<CrewletSeedComponent, AfterInteractEvent>(OnSeedInteract);
        SubscribeLocalEvent<CrewletSeedComponent, CrewletSeedDoAfterEvent>(OnSeedDoAfter);
        SubscribeLocalEvent<PrototypesReloadedEventArgs>(OnPrototypesReloaded);
        // The reagent set is filled here so that Present can see gestation reagents from the first
        // blood change onward.
        CacheReagents();
    }

    public void Trigger(EntityUid host, CrewletGestationEntityEffect effect)
    {
        // Nothing happens unless the blood holds at least the dose. For example, with a dose of 5
        // and only 3 present, Trigger returns early and leaves both the blood and the ledger as
        // they are.
        if (effect.Dose <= FixedPoint2.Zero
            || !_crewlet.CanCreate(host)
            || !TryComp(host, out BloodstreamComponent? blood)
            || !_solutions.ResolveSolution(host, blood.BloodSolutionName, ref blood.BloodSolution, out var solution)
            || Present(solution) < effect.Dose)
        {
            return;
        }

        var gestation = EnsureComp<CrewletGestationComponent>(host);
        // The owner is found by walking the ledger from its oldest entry. For ledger [A:3, B:4]
        // and dose 5, A covers only 3, so the remaining 2 falls inside B and B becomes the owner.
        // If the ledger holds less than the dose, the host becomes the owner.
        var deliverer = DelivererAt(gestation, effect.Dose) ?? host;

        // Every gestation reagent is removed in full, not just the dose. The ledger is cleared
        // afterwards so it matches the now-empty blood, whatever the removals recorded along the
        // way.
        foreach (var id in _reagents)
        {
            var amount = solution.GetTotalPrototypeQuantity(id);
            if (amount > FixedPoint2.Zero)
                _solutions.RemoveReagent(blood.BloodSolution!.Value, id, amount);
        }

        gestation.Deliveries.Clear();
        Seed((host, gestation), deliverer);
    }

    public void Seed(Entity<CrewletGestationComponent?> host, EntityUid owner)
    {
        host.Comp ??= EnsureComp<CrewletGestationComponent>(host);
        // OmenAt is set to the current time, so the omen stage fires on the next Update. The
        // warning and hatch delays are both measured from this same time.
        host.Comp.Hatches.Add(new CrewletHatch { OmenAt = _timing.CurTime, Owner = owner });
        // Update only visits entities that carry this active marker. Update removes the marker
        // once no hatches remain.
        EnsureComp<ActiveCrewletGestationComponent>(host);
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        var now = _timing.CurTime;
        var query = EntityQueryEnumerator<ActiveCrewletGestationComponent, CrewletGestationComponent>();
        while (query.MoveNext(out var uid, out var _, out var gestation))
        {
            // The loop runs in reverse so that RemoveAt(i) does not shift hatches that have not
            // been visited yet.
            for (var i = gestation.Hatches.Count - 1; i >= 0; i--)
            {
                // Advance moves a hatch at most one stage per call and returns true only once the
                // crewlet has hatched.
                if (!Advance(new Entity<CrewletGestationComponent>(uid, gestation), gestation.Hatches[i], now))
                    continue;

                gestation.Hatches.RemoveAt(i);
            }

            if (gestation.Hatches.Count == 0)
                RemComp<ActiveCrewletGestationComponent>(uid);
        }
    }

    private bool Advance(Entity<CrewletGestationComponent> host, CrewletHatch hatch, TimeSpan now)
    {
        switch (hatch.Stage)
        {
            // Each stage waits for its own time. With WarningDelay 30s and HatchDelay 60s, a hatch
            // seeded at 100s shows its omen at 100s, warns at or after 130s and hatches at or
            // after 160s. Until a stage's time is reached, the hatch falls through to return
            // false.
            case CrewletHatchStage.Gestating when now >= hatch.OmenAt:
                SpawnAttachedTo(host.Comp.GlowEffect, new EntityCoordinates(host, Vector2.Zero));
                hatch.Stage = CrewletHatchStage.Omen;
                return false;
            case CrewletHatchStage.Omen when now >= hatch.OmenAt + host.Comp.WarningDelay:
                Warn(host);
                hatch.Stage = CrewletHatchStage.Warned;
                return false;
            case CrewletHatchStage.Warned when now >= hatch.OmenAt + host.Comp.HatchDelay:
                Hatch(host, hatch.Owner);
                return true;
        }

        return false;
    }

    private void Warn(Entity<CrewletGestationComponent> host)
    {
        var message = Loc.GetString("crewlet-omen-warning");
        _popup.PopupEntity(message, host, host, PopupType.MediumCaution);

        // The popup is shown either way, but the chat line only goes to a host with a player
        // attached.
        if (!TryComp<ActorComponent>(host, out var actor))
            return;

        _chat.ChatMessageToOne(ChatChannel.Local,
            message,
            Loc.GetString("crewlet-omen-warning-chat", ("message", message)),
            default,
            false,
            actor.PlayerSession.Channel,
            host.Comp.WarningColor);
    }

    private void Hatch(Entity<CrewletGestationComponent> host, EntityUid recorded)
    {
        _crewlet.Flare(host);

        // If the recorded owner is being deleted, ownership falls back to the host.
        var owner = TerminatingOrDeleted(recorded) ? host.Owner : recorded;
        if (!_crewlet.TryCreate(host, owner, _transform.GetMapCoordinates(host), out var crewlet))
            return;

        // The spawn is logged only after creation succeeds.
        _adminLog.Add(LogType.EntitySpawn, $"{ToPrettyString(host):target} grew {ToPrettyString(crewlet.Value):entity} following {ToPrettyString(owner):user}");
    }

    private void OnSeedInteract(Entity<CrewletSeedComponent> ent, ref AfterInteractEvent args)
    {
        // CanCreate is checked here and again when the do-after ends, because the target's state
        // can change during the delay.
        if (args.Handled
            || !args.CanReach
            || args.Target is not { } target
            || !_whitelist.IsWhitelistPass(ent.Comp.Whitelist, target)
            || !_crewlet.CanCreate(target))
        {
            return;
        }

        // The seed is both the event target and the used entity, so the completion event is raised
        // on the seed and handled by OnSeedDoAfter.
        var doAfter = new DoAfterArgs(EntityManager, args.User, ent.Comp.Delay, new CrewletSeedDoAfterEvent(), ent, target, ent)
        {
            BreakOnMove = true,
            BreakOnDamage = true,
            NeedHand = true,
        };
        if (!_doAfter.TryStartDoAfter(doAfter))
            return;

        // The event is marked handled only after the do-after has started, so a failed start
        // leaves the interaction open to other handlers.
        args.Handled = true;
        _popup.PopupEntity(Loc.GetString(ent.Comp.StartUserText, ("core", ent.Owner), ("target", target)),
            target,
            args.User);
        // When users seed themselves, they do not also get the warning meant for the target.
        if (args.User == target)
            return;

        // Identity.Entity makes the target see the user's apparent identity rather than the raw
        // entity.
        var user = Identity.Entity(args.User, EntityManager);
        _popup.PopupEntity(Loc.GetString(ent.Comp.StartTargetText, ("user", user), ("core", ent.Owner)),
            args.User,
            target,
            PopupType.MediumCaution);
    }

    private void OnSeedDoAfter(Entity<CrewletSeedComponent> ent, ref CrewletSeedDoAfterEvent args)
    {
        if (args.Handled || args.Cancelled || args.Target is not { } target || !_crewlet.CanCreate(target))
            return;

        args.Handled = true;
        _popup.PopupEntity(Loc.GetString(ent.Comp.SeedText, ("core", ent.Owner), ("target", target)), target, PopupType.MediumCaution);
        _audio.PlayPvs(ent.Comp.SeedSound, target);
        _adminLog.Add(LogType.Action, $"{ToPrettyString(args.User):user} seeded a crewlet in {ToPrettyString(target):target} with {ToPrettyString(ent):entity}");
        // The user who finished the do-after becomes the owner, and the seed is deleted once it
        // has been used.
        Seed(target, args.User);
        QueueDel(ent);
    }

    private void OnBeforeInject(Entity<BloodstreamComponent> ent, ref TargetBeforeInjectEvent args)
    {
        // A later injection in the same tick overwrites this record.
        if (!args.Cancelled)
            _injection = (ent.Owner, args.EntityUsingInjector, _timing.CurTick);
    }

    /// <summary>
    /// A rise in gestation reagents is recorded as a new delivery; a fall is taken
    /// from the deliveries on record, oldest first.
    /// </summary>
    private void OnBloodChanged(Entity<BloodstreamComponent> ent, ref SolutionContainerChangedEvent args)
    {
        // Only changes to the humanoid's blood solution count; other solutions on the same body
        // are ignored.
        if (args.SolutionId != ent.Comp.BloodSolutionName || !_humanoidQuery.HasComp(ent))
            return;

        var present = Present(args.Solution);
        TryComp<CrewletGestationComponent>(ent, out var gestation);
        var recorded = FixedPoint2.Zero;
        if (gestation != null)
        {
            foreach (var delivery in gestation.Deliveries)
                recorded += delivery.Amount;
        }

        // The reagent total is compared with the ledger total. With a ledger of 4, a total of 7
        // delivers 3 and a total of 2 consumes 2. The component is created only when the total
        // rises.
        if (present > recorded)
            Deliver(gestation ?? EnsureComp<CrewletGestationComponent>(ent), Deliverer(ent), present - recorded);
        else if (present < recorded && gestation != null)
            Consume(gestation, recorded - present);
    }

    /// <summary>
    /// Total amount of gestation reagents in the solution.
    /// </summary>
    private FixedPoint2 Present(Solution solution)
    {
        var present = FixedPoint2.Zero;
        foreach (var (id, amount) in solution.Contents)
        {
            if (_reagents.Contains(id.Prototype))
                present += amount;
        }

        return present;
    }

    private EntityUid Deliverer(EntityUid host)
    {
        // The field is copied once so both checks read the same record.
        var injection = _injection;
        return injection.Host == host && injection.Tick == _timing.CurTick
            ? injection.User
            : host;
    }

    /// <summary>
    /// New blood enters at the end of the record, stacking with the tail when it came from the same hand.
    /// </summary>
    private static void Deliver(CrewletGestationComponent gestation, EntityUid deliverer, FixedPoint2 amount)
    {
        var deliveries = gestation.Deliveries;
        if (deliveries.Count > 0)
        {
            // Consecutive deliveries from the same deliverer merge, so [A:3] plus 2 from A becomes
            // [A:5] rather than two entries.
            var last = deliveries[^1];
            if (last.Deliverer == deliverer)
            {
                deliveries[^1] = last with { Amount = last.Amount + amount };
                return;
            }
        }

        deliveries.Add(new CrewletDelivery(deliverer, amount));
    }

    /// <summary>
    /// The oldest blood washes out first.
    /// </summary>
    private static void Consume(CrewletGestationComponent gestation, FixedPoint2 amount)
    {
        var deliveries = gestation.Deliveries;
        // For ledger [A:3, B:4] and a fall of 5, A is removed entirely and B shrinks to 2. If the
        // fall is larger than the whole ledger, the loop ends once the ledger is empty.
        while (amount > FixedPoint2.Zero && deliveries.Count > 0)
        {
            var oldest = deliveries[0];
            if (oldest.Amount > amount)
            {
                deliveries[0] = oldest with { Amount = oldest.Amount - amount };
                return;
            }

            amount -= oldest.Amount;
            deliveries.RemoveAt(0);
        }
    }

    /// <summary>
    /// The deliverer whose recorded blood covers the given amount, counted from the oldest delivery.
    /// </summary>
    private static EntityUid? DelivererAt(CrewletGestationComponent gestation, FixedPoint2 offset)
    {
        foreach (var delivery in gestation.Deliveries)
        {
            // A dose that ends exactly at a delivery's edge belongs to that delivery. For ledger
            // [A:3, B:4], an offset of 3 returns A.
            if (offset <= delivery.Amount)
                return delivery.Deliverer;

            offset -= delivery.Amount;
        }

        return null;
    }

    private void OnUnpaused(Entity<CrewletGestationComponent> ent, ref EntityUnpausedEvent args)
    {
        foreach (var hatch in ent.Comp.Hatches)
        {
            // OmenAt is shifted forward by the paused time, so time spent paused does not count
            // toward the warning or hatch delays.
            hatch.OmenAt += args.PausedTime;
        }
    }

    private void OnPrototypesReloaded(PrototypesReloadedEventArgs args)
    {
        if (args.WasModified<ReagentPrototype>())
            CacheReagents();
    }

    private void CacheReagents()
    {
        _reagents.Clear();
        foreach (var prototype in _proto.EnumeratePrototypes<ReagentPrototype>())
        {
            // Reagents that have no metabolisms cannot carry the effect and are skipped.
            if (prototype.Metabolisms == null)
                continue;

            foreach (var group in prototype.Metabolisms.Values)
            {
                foreach (var effect in group.Effects)
                {
                    if (effect is CrewletGestationEntityEffect)
                    {
                        _reagents.Add(prototype.ID);
                        // The break only leaves the loop over effects, so later metabolism groups
                        // are still scanned. Adding the same ID again changes nothing in the set.
                        break;
                    }
                }
            }
        }
    }
}
