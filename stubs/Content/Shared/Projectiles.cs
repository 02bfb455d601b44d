// Stand-in for the base game's projectiles: Content.Shared.Projectiles.
using Content.Shared.Damage;

namespace Content.Shared.Projectiles;

[RegisterComponent]
public sealed partial class ProjectileComponent : Component
{
    [DataField]
    public DamageSpecifier Damage = new();

    [ViewVariables]
    public EntityUid? Shooter;

    [ViewVariables]
    public EntityUid? Weapon;
}

/// <summary>Raised on a projectile as it hits; handlers may change the damage it deals.</summary>
[ByRefEvent]
public record struct ProjectileHitEvent(DamageSpecifier Damage, EntityUid Target, EntityUid? Shooter = null);
