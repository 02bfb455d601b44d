namespace Content.Omu.Shared.RadiusBuff.Components;

/// <summary>
/// Turns the item's radius buff on while it is worn, or with Invert while it is not.
/// </summary>
[RegisterComponent]
public sealed partial class ActivateBuffOnWearComponent : Component
{
    [DataField]
    public bool Invert;
}
