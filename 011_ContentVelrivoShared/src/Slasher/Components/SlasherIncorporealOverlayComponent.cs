/*
 * Registered, networked component whose only data is a fade speed that entity prototypes can set.
 */
using Robust.Shared.GameStates;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Slasher.Components;

[RegisterComponent, NetworkedComponent]
public sealed partial class SlasherIncorporealOverlayComponent : Component
{
    /// <summary>
    /// Prototypes that leave out fadeSpeed keep the 2.2 default.
    /// </summary>
    [DataField]
    public float FadeSpeed = 2.2f;
}
