using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Paint;

/// <summary>
/// Marks an entity as a framed painting.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class PaintingFrameComponent : Component
{
    /// <summary>Required id of the frame's material.</summary>
    [DataField(required: true)]
    public string Material = string.Empty;
}
