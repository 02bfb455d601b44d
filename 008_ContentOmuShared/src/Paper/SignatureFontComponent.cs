using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Omu.Shared.Paper;

[RegisterComponent]
public sealed partial class SignatureFontComponent : Component
{
    /// <summary>
    /// The font to use for signatures.
    /// </summary>
    [DataField(required: true)]
    public string Font = string.Empty;
}
