using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Omu.Shared.Paper;

[RegisterComponent]
public sealed partial class SignatureFontSelectorComponent : Component
{
    /// <summary>
    /// The font to use for signatures.
    /// </summary>
    [DataField]
    public string? Font;
}
