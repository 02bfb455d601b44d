namespace Content.Velrivo.Shared.Weapons.Ranged.ProjectileThrowOnHit;

/// <summary>
/// Raised onto projectile that start throwing the entity it hit.
/// </summary>
[ByRefEvent]
public record struct ProjectileThrowOnHitStartEvent(EntityUid Weapon, EntityUid? User);
