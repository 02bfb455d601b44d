namespace Content.Omu.Shared.RadiusBuff.Components;

/// <summary>
/// Turns the item's radius buff on while it is wielded, or with Invert while it is not.
/// </summary>
[RegisterComponent]
public sealed partial class ActivateBuffOnWieldComponent : Component
{
    [DataField]
    public bool Invert;
}
