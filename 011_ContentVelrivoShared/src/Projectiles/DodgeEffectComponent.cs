/*
 * Networked component that stores one configurable duration for a dodge effect.
 */
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Projectiles;

[RegisterComponent, NetworkedComponent]
public sealed partial class DodgeEffectComponent : Component
{
    /// <summary>
    /// Defaults to 0.35 unless prototype data sets it.
    /// </summary>
    [DataField]
    public float Duration = 0.35f;
}
