/*
 * Turns gestures aimed at a crewlet into opinion changes about the person responsible: hugs,
 * feeding, shoves, damage dealt or healed, injections, and harm done to its owner. Two-step
 * actions are linked by stamping a record with the current tick in the earlier event (eating
 * do-after, before-inject). The later event (ingesting, reaction) then acts only if it fires in
 * that same tick. Several hits or reagents in one tick share a tally, so only the change from what
 * was already applied reaches the opinion. Reagents are graded Helpful, Harmful or Neutral from
 * the health changes their metabolisms apply.
 */
using System.Linq;
using Content.Omu.Shared.Crewlet;
using Content.Shared.Chemistry;
using Content.Shared.Chemistry.Events;
using Content.Shared.Chemistry.Reagent;
using Content.Shared.CombatMode;
using Content.Shared.Damage;
using Content.Shared.Damage.Systems;
using Content.Shared.EntityConditions;
using Content.Shared.EntityConditions.Conditions.Body;
using Content.Shared.EntityEffects.Effects;
using Content.Shared.Interaction.Events;
using Content.Shared.Nutrition;
using Robust.Shared.GameObjects;

namespace Content.Omu.Server.Crewlet;

public sealed partial class CrewletReputationSystem
{
    private void OnHugged(Entity<CrewletReputationComponent> ent, ref InteractionSuccessEvent args)
    {
        // Ready both checks and claims the per-person cooldown, so a hug inside the cooldown
        // changes nothing and one outside it pushes the next allowed hug back a full cooldown.
        if (Ready(ent.Comp.NextHug, args.User, ent.Comp.HugCooldown))
            Adjust(ent, args.User, ent.Comp.HugOpinion, CrewletOpinionReason.Hugged);
    }

    private void OnEatingDoAfter(Entity<CrewletReputationComponent> ent, ref EatingDoAfterEvent args)
    {
        if (args.Cancelled)
            return;

        // OnIngesting only credits this feeder if ingestion fires in the same tick as this record.
        ent.Comp.Feeding = new CrewletTally
        {
            Person = args.User,
            Tick = _timing.CurTick,
        };
    }

    private void OnIngesting(Entity<CrewletReputationComponent> ent, ref IngestingEvent args)
    {
        // A stale or empty feeding record means the food did not come from a tracked do-after, so
        // nobody is credited.
        if (ent.Comp.Feeding.Tick != _timing.CurTick)
            return;

        var source = ent.Comp.Feeding.Person;
        // Clearing the record stops one feeding from being credited twice if more ingestions
        // happen this tick.
        ent.Comp.Feeding = default;

        // feeding poison to a crewlet makes it dislike the feeder instead of the flat food bonus below
        if (args.Split.Contents.Select(r => _proto.Index<ReagentPrototype>(r.Reagent.Prototype)).Any(reagent => Classify(reagent) == ReagentEffect.Harmful))
        {
            Adjust(ent, source, ent.Comp.PoisonOpinion, CrewletOpinionReason.FedPoison);
            return;
        }

        // Poison skips the cooldown entirely; only non-harmful food is gated by NextFed.
        if (Ready(ent.Comp.NextFed, source, ent.Comp.FedCooldown))
            Adjust(ent, source, ent.Comp.FedOpinion, CrewletOpinionReason.Fed);
    }

    private void OnDamageChanged(Entity<CrewletReputationComponent> ent, ref DamageChangedEvent args)
    {
        // Damage with no delta, no origin, or an origin that is not inside a mob is ignored.
        if (args.DamageDelta is not { } delta || args.Origin is not { } origin || FindMob(origin) is not { } source)
            return;

        float dealt = 0f;
        float healed = 0f;
        // Splits the delta by sign: +10 brute and -4 burn gives dealt 10 and healed 4.
        foreach (var value in delta.DamageDict.Values)
        {
            var amount = value.Float();
            if (amount > 0)
                dealt += amount;
            else
                healed -= amount;
        }

        // Any increase counts as hurt even if healing was mixed in; healing counts only when the
        // damage did not increase.
        if (args.DamageIncreased)
        {
            ref var tally = ref Track(ref ent.Comp.Hurt, source);
            tally.Total += dealt;
            // The penalty follows the damage summed this tick and never drops below
            // MinHurtPenalty. With 0.5 per damage, two 5-damage hits in one tick give penalties of
            // 2.5 then 5, so Settle applies -2.5 and then a further -2.5.
            var penalty = MathF.Max(tally.Total * ent.Comp.HurtPerDamage, ent.Comp.MinHurtPenalty);
            Settle(ent, ref tally, -penalty, CrewletOpinionReason.Hurt);
        }
        else if (healed > 0)
        {
            ref var tally = ref Track(ref ent.Comp.Healed, source);
            tally.Total += healed;
            // The bonus follows the healing summed this tick but is capped at MaxHealedBonus,
            // however much is healed in that tick.
            var bonus = MathF.Min(tally.Total * ent.Comp.HealedPerDamage, ent.Comp.MaxHealedBonus);
            Settle(ent, ref tally, bonus, CrewletOpinionReason.Healed);
        }
    }

    /// <summary>
    /// Called by other systems when the crewlet's owner is hurt. Resolving the origin is their
    /// job; this only finds the mob on it, walking up from a body part or held item.
    /// </summary>
    public void OwnerHurt(Entity<CrewletReputationComponent?> crewlet, EntityUid owner, EntityUid origin, float dealt)
    {
        if (!Resolve(crewlet, ref crewlet.Comp, logMissing: false) ||
            FindMob(origin) is not { } source ||
            source == owner)
        {
            return;
        }

        var comp = crewlet.Comp;
        var now = _timing.CurTime;
        // A first hit from a source is only remembered. The penalty starts when the same source
        // hits again, strictly later but within OwnerHitWindow, and further hits in a tick that
        // already has this source's tally keep adding to it.
        var defending = comp.OwnerHurt.Person == source && comp.OwnerHurt.Tick == _timing.CurTick;
        var recent = comp.OwnerHitAt.TryGetValue(source, out var at) && now > at && now - at <= comp.OwnerHitWindow;
        // The timestamp is refreshed on every hit, penalised or not, so a steady stream of hits
        // keeps the window open.
        comp.OwnerHitAt[source] = now;

        if (!defending && !recent)
            return;

        ref var tally = ref Track(ref comp.OwnerHurt, source);
        tally.Total += dealt;
        var penalty = MathF.Max(tally.Total * comp.OwnerHurtPerDamage, comp.MinOwnerHurtPenalty);
        Settle((crewlet.Owner, comp), ref tally, -penalty, CrewletOpinionReason.OwnerHurt);
    }

    private void OnDisarmed(Entity<CrewletReputationComponent> ent, ref DisarmedEvent args)
    {
        // Shoves have no cooldown; every disarm applies ShovedOpinion.
        Adjust(ent, args.Source, ent.Comp.ShovedOpinion, CrewletOpinionReason.Shoved);
    }

    // the syringe is handed over before the reagents arrive, so remember who is injecting
    private void OnBeforeInject(Entity<CrewletReputationComponent> ent, ref TargetBeforeInjectEvent args)
    {
        if (args.Cancelled)
            return;

        // OnReaction ignores injection reactions arriving in a different tick from this record.
        ent.Comp.Injection = new CrewletTally
        {
            Person = args.EntityUsingInjector,
            Tick = _timing.CurTick,
        };
    }

    private void OnReaction(Entity<CrewletReputationComponent> ent, ref ReactionEntityEvent args)
    {
        if (args.Method != ReactionMethod.Injection || ent.Comp.Injection.Tick != _timing.CurTick)
            return;

        // Applied holds the opinion already given for this injection, so a syringe mixing reagents
        // settles on one outcome. Poison overrides medicine, helpful reagents after poison leave
        // it at poison, and neutral reagents keep the previous value.
        var previous = ent.Comp.Injection.Applied;
        var target = Classify(args.Reagent) switch
        {
            ReagentEffect.Helpful => previous != ent.Comp.PoisonOpinion ? ent.Comp.MedicineOpinion : previous,
            ReagentEffect.Harmful => ent.Comp.PoisonOpinion,
            _ => previous,
        };

        // medicine is metered like hugs and feeding
        if (target == ent.Comp.MedicineOpinion && previous != target &&
            !Ready(ent.Comp.NextMedicine, ent.Comp.Injection.Person, ent.Comp.MedicineCooldown))
        {
            return;
        }

        // Settle applies only the target minus what was already applied, so a second helpful
        // reagent in the same injection adds nothing.
        var reason = target == ent.Comp.PoisonOpinion ? CrewletOpinionReason.Poisoned : CrewletOpinionReason.Treated;
        Settle(ent, ref ent.Comp.Injection, target, reason);
    }

    private enum ReagentEffect
    {
        Neutral,
        Helpful,
        Harmful,
    }

    // classify by the health effects the reagent puts on a body
    private ReagentEffect Classify(ReagentPrototype reagent)
    {
        if (reagent.Metabolisms is not { } metabolisms)
            return ReagentEffect.Neutral;

        // Only HealthChange effects are weighed: a positive damage total means harm and a negative
        // one means healing.
        var changes = metabolisms.Values.SelectMany(entry => entry.Effects).OfType<HealthChange>().ToList();

        // tallied as signed damage so a mix of healing and harm grades by its net
        var total = changes
            .Where(health => AppliesToMostBodies(health.Conditions))
            .Sum(health => health.Damage.GetTotal().Float());

        if (total > 0)
            return ReagentEffect.Harmful;

        if (total < 0)
            return ReagentEffect.Helpful;

        // With no net health change, the metabolism groups decide. Medicine without poison is
        // helpful, and poison without medicine is harmful only if it has no health changes at all.
        // Anything else is neutral.
        var medicine = metabolisms.ContainsKey(Medicine);
        var poison = metabolisms.ContainsKey(Poison);

        return medicine && !poison
            ? ReagentEffect.Helpful
            : poison && !medicine && changes.Count == 0
                ? ReagentEffect.Harmful
                : ReagentEffect.Neutral;
    }

    // only unconditional health changes, or ones excluding a metabolizer type, count
    private static bool AppliesToMostBodies(EntityCondition[]? conditions)
    {
        if (conditions is null)
            return true;

        foreach (var condition in conditions)
        {
            // A single condition that is not an inverted MetabolizerTypeCondition excludes the
            // whole health change; an empty array counts as unconditional.
            if (condition is not MetabolizerTypeCondition || !condition.Inverted)
                return false;
        }

        return true;
    }
}
