using Robust.Shared.GameObjects;

namespace Content.Shared._Trauma.Projectiles;

/// <summary>
/// Raised broadcast for each projectile a player's gun fires.
/// </summary>
[ByRefEvent]
public record struct PlayerShotProjectileEvent(EntityUid User, EntityUid Projectile);
