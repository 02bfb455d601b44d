namespace Content.Velrivo.Shared.SlaughterDemon;

/// <summary>
/// Marks a slaughter demon, or with IsLaughter its laughter variant.
/// </summary>
[RegisterComponent]
public sealed partial class SlaughterDemonComponent : Component
{
    [DataField]
    public bool IsLaughter;
}
