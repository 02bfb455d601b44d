/*
 * Counts defibrillator uses toward achievements, adding one progress point to the defibrillator's
 * user for each matching condition entry. The two handlers split entries by OnAttempt. Attempt
 * entries count before the zap, and only when the target is dead. The other entries count once the
 * target has been defibrillated, and can require that the target is no longer dead. Both handlers
 * ignore self-use and can filter by target requirements.
 */
using Content.Velrivo.Server.Achievements;
using Content.Velrivo.Server.Achievements.Conditions;
using Content.Shared.EntityConditions;
using Content.Shared.Medical;
using Content.Shared.Mobs.Components;
using Content.Shared.Mobs.Systems;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class DefibrillateConditionSystem : AchievementConditionSystem<DefibrillateCondition>
{
    [Dependency] private readonly MobStateSystem _mobState = default!;
    [Dependency] private readonly SharedEntityConditionsSystem _conditions = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<MobStateComponent, TargetBeforeDefibrillatorZapsEvent>(OnZapAttempt);
        SubscribeLocalEvent<MobStateComponent, TargetDefibrillatedEvent>(OnDefibrillated);
    }

    private void OnZapAttempt(Entity<MobStateComponent> ent, ref TargetBeforeDefibrillatorZapsEvent args)
    {
        // Only a dead target zapped by someone else counts; a living target or self-zap adds
        // nothing to any entry.
        if (args.EntityUsingDefib == ent.Owner || !_mobState.IsDead(ent, ent))
            return;

        foreach (var (prototype, comp) in Entries)
        {
            if (!comp.OnAttempt)
                continue;

            // A null requirement list means any qualifying target counts.
            if (comp.TargetRequirements != null && !_conditions.TryConditions(ent, comp.TargetRequirements))
                continue;

            Achievements.AddProgress(args.EntityUsingDefib, prototype, 1);
        }
    }

    private void OnDefibrillated(Entity<MobStateComponent> ent, ref TargetDefibrillatedEvent args)
    {
        // no self defib pls
        if (args.User == ent.Owner)
            return;

        // Read once before the loop, so every entry judges revival by the same value.
        var alive = !_mobState.IsDead(ent, ent); // this gets a bit tricky since it isn't re-checked after knocking the target up

        foreach (var (prototype, comp) in Entries)
        {
            if (comp.OnAttempt)
                continue;

            // Entries with RequireRevive skip targets still dead at this point.
            if (comp.RequireRevive && !alive)
                continue;

            if (comp.TargetRequirements != null && !_conditions.TryConditions(ent, comp.TargetRequirements))
                continue;

            Achievements.AddProgress(args.User, prototype, 1);
        }
    }
}
