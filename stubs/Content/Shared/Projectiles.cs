// Stand-in for the base game's projectiles: Content.Shared.Projectiles.
namespace Content.Shared.Projectiles;

[RegisterComponent]
public sealed partial class ProjectileComponent : Component
{
    /// <summary>Who fired it.</summary>
    public EntityUid? Shooter;
}
