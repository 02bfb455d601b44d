namespace Content.Omu.Shared.RadiusBuff.Components;

/// <summary>
/// A buff given to those around the entity while Active.
/// </summary>
[RegisterComponent]
public sealed partial class RadiusBuffComponent : Component
{
    [DataField]
    public bool Active;
}
