namespace Content.Velrivo.Server.Explosion.Components;

/// <summary>
/// This is used for an entity that triggers on being hit by melee weapon.
/// </summary>
[RegisterComponent]
public sealed partial class TriggerOnMeleeComponent : Component
{
}
