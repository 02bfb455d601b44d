using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Light;

[RegisterComponent]
public sealed partial class GlowShieldingComponent : Component
{
    // multiplier e.g. 0.25 - quarter shielding
    [DataField]
    public float Reduction = 0.1f;
}
