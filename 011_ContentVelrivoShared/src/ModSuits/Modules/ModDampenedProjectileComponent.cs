using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModDampenedProjectileComponent : Component
{
    /// <summary>
    /// The field that's causing the dampening.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid Field;

    /// <summary>
    /// Speed original projectile had before being dampened.
    /// </summary>
    [DataField, AutoNetworkedField]
    public float OriginalSpeed;

    /// <summary>
    /// Damage multiplier of the projectile. The closer to the field, the lower the damage
    /// </summary>
    [DataField, AutoNetworkedField]
    public float DamageMultiplier = 1f;
}
