using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent]
public sealed partial class ModProjectileDampenerModuleComponent : Component
{
    /// <summary>
    /// The radius of wich we use for projectile contact detection so we can slow it down
    /// </summary>
    [DataField] public float Radius = 1.5f;

    /// <summary>
    /// Multiplies the current projectile speed by this value
    /// </summary>
    [DataField] public float SpeedMultiplier = 0.04f;

    /// <summary>
    /// So we can adjust the damage more greatly if we want to
    /// </summary>
    [DataField] public float DamageMultiplier = 0.75f;
}
