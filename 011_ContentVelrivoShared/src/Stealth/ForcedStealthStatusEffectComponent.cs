using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Stealth;

/// <summary>
/// Forces the stealth overlay to show effect.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ForcedStealthStatusEffectComponent : Component
{
    /// <summary>
    /// Visibility of the entity.
    /// </summary>
    [DataField]
    public float Visibility;
}
