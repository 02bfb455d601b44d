namespace Content.Velrivo.Shared.Devil;

/// <summary>
/// Marks a devil. Its true name is what it signs with.
/// </summary>
[RegisterComponent]
public sealed partial class DevilComponent : Component
{
    [DataField]
    public string TrueName = string.Empty;
}
