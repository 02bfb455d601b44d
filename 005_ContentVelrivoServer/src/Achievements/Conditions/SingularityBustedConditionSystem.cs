/*
 * Gives a projectile's shooter progress on all of its conditions when an event horizon consumes
 * that projectile and the singularity's energy is then at or below zero, or the tesla ball's
 * energy is below its despawn threshold.
 */
using Content.Server.Singularity.Events;
using Content.Server.Singularity.EntitySystems;
using Content.Server.Tesla.Components;
using Content.Shared.Projectiles;
using Content.Shared.Singularity.Components;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class SingularityBustedConditionSystem : AchievementConditionSystem<SingularityBustedCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        // Ordered after SingularitySystem, so the energy checked below is read after that system's
        // own handler for the same event has run.
        SubscribeLocalEvent<ProjectileComponent, EventHorizonConsumedEntityEvent>(
            OnConsumed,
            after: [typeof(SingularitySystem)]);
    }

    private void OnConsumed(Entity<ProjectileComponent> ent, ref EventHorizonConsumedEntityEvent args)
    {
        // A projectile with no recorded shooter gives no one progress.
        if (ent.Comp.Shooter is not { } shooter)
            return;

        if (TryComp(args.EventHorizonUid, out SingularityComponent? singularity) && singularity.Energy <= 0f ||
            TryComp(args.EventHorizonUid, out TeslaEnergyBallComponent? ball) && ball.Energy < ball.EnergyToDespawn)
        {
            ProgressAll(shooter);
        }
    }
}
