/*
 * Holds each crewlet's opinions of people, clamped to ±MaxOpinion and fading linearly toward zero,
 * and acts on them. Every change goes through Adjust, which prunes stale state, stores the new
 * value and raises CrewletOpinionChangedEvent. It may also hand ownership on: a disliked owner is
 * abandoned for someone nearby, and an ownerless crewlet is adopted by someone it likes enough.
 * Shared helpers provide per-person cooldowns (Ready), same-tick accumulation (Track, Settle) and
 * walking a damage source up the transform tree to a mob (FindMob). Examining a crewlet shows its
 * feeling toward the examiner, and polymorphing an owner carries opinion and ownership to the new
 * body.
 */
using System.Linq;
using Content.Omu.Shared.Crewlet;
using Content.Shared.Body.Prototypes;
using Content.Shared.Chemistry;
using Content.Shared.Chemistry.Events;
using Content.Shared.CombatMode;
using Content.Shared.Damage;
using Content.Shared.Damage.Systems;
using Content.Shared.Examine;
using Content.Shared.Humanoid;
using Content.Shared.IdentityManagement;
using Content.Shared.Interaction.Events;
using Content.Shared.Mobs.Components;
using Content.Shared.Nutrition;
using Content.Shared.Popups;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Utility;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// Tracks how each crewlet feels about the people around it.
/// </summary>
public sealed partial class CrewletReputationSystem : EntitySystem
{
    [Dependency] private readonly Robust.Shared.Timing.IGameTiming _timing = default!;
    [Dependency] private readonly IPrototypeManager _proto = default!;
    [Dependency] private readonly CrewletSystem _crewlet = default!;
    [Dependency] private readonly EntityLookupSystem _lookup = default!;
    [Dependency] private readonly Content.Shared.Mobs.Systems.MobStateSystem _mobState = default!;
    [Dependency] private readonly Content.Shared.Popups.SharedPopupSystem _popup = default!;
    [Dependency] private readonly Robust.Shared.GameObjects.SharedTransformSystem _transform = default!;

    /// <summary>
    /// These are the metabolism group ids Classify checks when a reagent's health effects net to
    /// zero.
    /// </summary>
    private static readonly ProtoId<MetabolismGroupPrototype> Medicine = new("Medicine");
    private static readonly ProtoId<MetabolismGroupPrototype> Poison = new("Poison");

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<CrewletReputationComponent, InteractionSuccessEvent>(OnHugged);
        // Ordered after the ingestion system's handler for the same event.
        SubscribeLocalEvent<CrewletReputationComponent, EatingDoAfterEvent>(OnEatingDoAfter, after: [ typeof(Content.Shared.Nutrition.EntitySystems.IngestionSystem) ]);
        SubscribeLocalEvent<CrewletReputationComponent, IngestingEvent>(OnIngesting);
        SubscribeLocalEvent<CrewletReputationComponent, DamageChangedEvent>(OnDamageChanged);
        SubscribeLocalEvent<CrewletReputationComponent, DisarmedEvent>(OnDisarmed);
        SubscribeLocalEvent<CrewletReputationComponent, TargetBeforeInjectEvent>(OnBeforeInject);
        SubscribeLocalEvent<CrewletReputationComponent, ReactionEntityEvent>(OnReaction);
        SubscribeLocalEvent<CrewletReputationComponent, ExaminedEvent>(OnExamined);
        SubscribeLocalEvent<CrewletOwnerComponent, Content.Shared.Polymorph.PolymorphedEvent>(OnOwnerPolymorphed);
    }

    /// <summary>
    /// How this crewlet currently feels about a person, with unrefreshed opinions fading
    /// toward neutral. Zero for someone it has never met.
    /// </summary>
    public float GetOpinion(Entity<CrewletReputationComponent?> crewlet, EntityUid person)
    {
        // A missing component or an unknown person reads as neutral; stored opinions are decayed
        // when read rather than on a timer.
        return Resolve(crewlet, ref crewlet.Comp, logMissing: false) &&
            crewlet.Comp.Opinions.TryGetValue(person, out var opinion)
            ? Decayed(crewlet.Comp, opinion)
            : 0f;
    }

    private void Adjust(Entity<CrewletReputationComponent> crewlet, EntityUid person, float delta, CrewletOpinionReason reason)
    {
        // Zero deltas, opinions about the crewlet itself and non-mobs are ignored before anything
        // is pruned or raised.
        if (delta == 0f || person == crewlet.Owner || !HasComp<MobStateComponent>(person))
            return;

        var comp = crewlet.Comp;
        Prune(comp);

        // between two crewlets no opinion is kept
        var personIsCrewlet = HasComp<CrewletComponent>(person);
        // Another crewlet's value is fixed at 0 and never stored, though the event is still
        // raised. Otherwise the decayed opinion plus delta is clamped: 95 + 10 with MaxOpinion 100
        // stores 100, stamped now, which restarts decay.
        var value = personIsCrewlet ? 0f : Math.Clamp(GetOpinion(crewlet.AsNullable(), person) + delta, -comp.MaxOpinion, comp.MaxOpinion);
        if (!personIsCrewlet)
            comp.Opinions[person] = new CrewletOpinion(value, _timing.CurTime);

        var changed = new CrewletOpinionChangedEvent(person, value, reason);
        RaiseLocalEvent(crewlet, ref changed);

        if (!TryComp(crewlet, out CrewletComponent? body))
            return;

        // Only a negative change toward the current owner can abandon, and only a positive change
        // can get an ownerless crewlet adopted.
        if (delta < 0f && body.CrewletOwner == person && value <= comp.AbandonThreshold)
        {
            Abandon((crewlet.Owner, comp, body), person);
        }
        else if (delta > 0f && body.CrewletOwner is null && value >= comp.AdoptThreshold && CanAdopt(person))
        {
            ChangeOwner((crewlet.Owner, body), null, person);
        }
    }

    private void OnExamined(Entity<CrewletReputationComponent> ent, ref ExaminedEvent args)
    {
        var value = GetOpinion(ent.AsNullable(), args.Examiner);
        if (value == 0f)
            return;

        // StrongFeeling is a fraction of MaxOpinion: with 100 and 0.75, an opinion of ±75 or
        // beyond reads as loves or hates.
        var strong = MathF.Abs(value) >= ent.Comp.MaxOpinion * ent.Comp.StrongFeeling;
        var key = value > 0f
            ? (strong ? "crewlet-examine-loves" : "crewlet-examine-likes")
            : (strong ? "crewlet-examine-hates" : "crewlet-examine-dislikes");

        var message = new FormattedMessage();
        message.PushColor(value > 0f ? ent.Comp.LikeColor : ent.Comp.DislikeColor);
        message.AddText(Loc.GetString(key, ("crewlet", ent.Owner)));
        message.Pop();
        args.PushMessage(message);
    }

    /// <summary>
    /// Carrying an owner into another body moves the crewlet's opinion and ownership to the
    /// new one, so the crewlet follows them.
    /// </summary>
    private void OnOwnerPolymorphed(Entity<CrewletOwnerComponent> ent, ref Content.Shared.Polymorph.PolymorphedEvent args)
    {
        // Acts only for the body being left, not the new one.
        if (args.OldEntity != ent.Owner)
            return;

        // Iterates a snapshot, so changes SetOwner makes to the crewlet list cannot disturb the
        // loop.
        foreach (var crewlet in ent.Comp.Crewlets.ToArray())
        {
            if (TryComp(crewlet, out CrewletReputationComponent? reputation) &&
                reputation.Opinions.Remove(args.OldEntity, out var opinion))
            {
                // The opinion keeps its original timestamp, so decay continues as before.
                reputation.Opinions[args.NewEntity] = opinion;
            }

            if (TryComp(crewlet, out CrewletComponent? body))
                _crewlet.SetOwner((crewlet, body), args.NewEntity);
        }
    }

    /// <summary>
    /// The crewlet leaves an owner it dislikes for whoever nearby it likes most, or else the
    /// closest person it does not dislike -- and if nobody is there it has no owner.
    /// </summary>
    private void Abandon(Entity<CrewletReputationComponent, CrewletComponent> crewlet, EntityUid owner)
    {
        var coordinates = _transform.GetMapCoordinates(crewlet.Owner);
        EntityUid? best = null;
        var bestOpinion = 0f;
        EntityUid? fallback = null;
        var fallbackDistance = float.MaxValue;

        // Only humanoids within AdoptRange are candidates; the departing owner and anyone CanAdopt
        // rejects are skipped.
        foreach (var person in _lookup.GetEntitiesInRange<HumanoidAppearanceComponent>(
            coordinates, crewlet.Comp1.AdoptRange, LookupFlags.All))
        {
            if (person.Owner == owner || !CanAdopt(person))
                continue;

            var opinion = GetOpinion((crewlet.Owner, crewlet.Comp1), person);
            // The best candidate is the highest opinion at or above AdoptThreshold, and the first
            // one found wins a tie. The fallback is the nearest candidate with a non-negative
            // opinion, so a stranger at 0 qualifies.
            if (opinion >= crewlet.Comp1.AdoptThreshold && (best is null || opinion > bestOpinion))
            {
                best = person;
                bestOpinion = opinion;
            }

            var distance = (_transform.GetMapCoordinates(person).Position - coordinates.Position).Length();
            if (opinion >= 0f && distance < fallbackDistance)
            {
                fallback = person;
                fallbackDistance = distance;
            }
        }

        // If neither exists, the adopter is null and the crewlet is left with no owner.
        ChangeOwner((crewlet.Owner, crewlet.Comp2), owner, best ?? fallback);
    }

    private void ChangeOwner(Entity<CrewletComponent> crewlet, EntityUid? previous, EntityUid? adopter)
    {
        _crewlet.SetOwner(crewlet, adopter);

        // Popups name the crewlet through Identity rather than its raw entity name.
        var name = Identity.Entity(crewlet.Owner, EntityManager);
        // Only the abandon path passes a previous owner, so adoption by a passer-by shows no
        // abandon popup.
        if (previous is { } left)
            _popup.PopupEntity(Loc.GetString("crewlet-abandoned", ("crewlet", name)), crewlet.Owner, left, PopupType.MediumCaution);

        if (adopter is { } arrived)
            _popup.PopupEntity(Loc.GetString("crewlet-adopted", ("crewlet", name)), crewlet.Owner, arrived, PopupType.Medium);
    }

    private bool CanAdopt(EntityUid person)
    {
        // another crewlet cannot adopt one
        return HasComp<HumanoidAppearanceComponent>(person) &&
            !HasComp<CrewletComponent>(person) &&
            _mobState.IsAlive(person);
    }

    private EntityUid? FindMob(EntityUid uid)
    {
        // walk up so a limb or held item takes credit for the body it belongs to
        var current = uid;
        // Climbs parents until a mob is found and returns null once the chain runs out of
        // transforms.
        while (TryComp(current, out TransformComponent? transform))
        {
            if (HasComp<MobStateComponent>(current))
                return current;

            current = transform.ParentUid;
        }

        return null;
    }

    // gates a repeatable gesture, claiming the next available time a full cooldown after this one
    private bool Ready(Dictionary<EntityUid, TimeSpan> next, EntityUid person, TimeSpan cooldown)
    {
        var now = _timing.CurTime;
        if (next.TryGetValue(person, out var available) && now < available)
            return false;

        // A caller that gets true has already started the next cooldown.
        next[person] = now + cooldown;
        return true;
    }

    // gathers a tally for this tick, dropping one left over from another
    private ref CrewletTally Track(ref CrewletTally tally, EntityUid person)
    {
        // A tally belongs to one person in one tick; a different person or a later tick resets
        // Total and Applied to zero.
        if (tally.Person != person || tally.Tick != _timing.CurTick)
        {
            tally = new CrewletTally
            {
                Person = person,
                Tick = _timing.CurTick,
            };
        }

        // Returned by ref so callers update the component's field in place.
        return ref tally;
    }

    private void Settle(Entity<CrewletReputationComponent> ent, ref CrewletTally tally, float target, CrewletOpinionReason reason)
    {
        // Applies only the change from the target already applied in this tally: a target of -3
        // after -2 was applied adjusts by -1.
        var delta = target - tally.Applied;
        tally.Applied = target;
        Adjust(ent, tally.Person, delta, reason);
    }

    private float Decayed(CrewletReputationComponent comp, CrewletOpinion opinion)
    {
        // With DecayPerMinute 2, an opinion of 30 reads 20 after five minutes and 0 from fifteen
        // minutes on, keeping its sign.
        var elapsed = (float) (_timing.CurTime - opinion.Updated).TotalMinutes;
        var fade = comp.DecayPerMinute * elapsed;
        return MathF.Sign(opinion.Value) * MathF.Max(MathF.Abs(opinion.Value) - fade, 0f);
    }

    private void Prune(CrewletReputationComponent comp)
    {
        // opinions decayed back to nothing are not kept forever
        foreach (var (uid, opinion) in comp.Opinions)
        {
            // Deleted people and fully faded opinions are dropped whenever any opinion changes.
            if (TerminatingOrDeleted(uid) || Decayed(comp, opinion) == 0f)
                comp.Opinions.Remove(uid);
        }

        PruneCooldowns(comp.NextHug);
        PruneCooldowns(comp.NextFed);
        PruneCooldowns(comp.NextMedicine);

        var now = _timing.CurTime;
        // Owner-hit timestamps older than OwnerHitWindow can no longer count as recent in
        // OwnerHurt, so they are dropped.
        foreach (var (uid, at) in comp.OwnerHitAt)
        {
            if (TerminatingOrDeleted(uid) || now - at > comp.OwnerHitWindow)
                comp.OwnerHitAt.Remove(uid);
        }
    }

    private void PruneCooldowns(Dictionary<EntityUid, TimeSpan> next)
    {
        var now = _timing.CurTime;
        foreach (var (uid, available) in next)
        {
            // An expired cooldown behaves in Ready the same as no entry, so it is removed.
            if (TerminatingOrDeleted(uid) || available <= now)
                next.Remove(uid);
        }
    }
}
