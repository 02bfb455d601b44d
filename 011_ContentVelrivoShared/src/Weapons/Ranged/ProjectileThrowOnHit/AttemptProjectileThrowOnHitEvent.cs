namespace Content.Velrivo.Shared.Weapons.Ranged.ProjectileThrowOnHit;

/// <summary>
/// Raised onto the entity when it hits some projectile with a component that defines its vector and when.
/// </summary>
[ByRefEvent]
public record struct AttemptProjectileThrowOnHitEvent(EntityUid Target, EntityUid? User, bool Cancelled = false, bool Handled = false);
