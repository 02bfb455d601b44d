using Robust.Shared.GameStates;
using Robust.Shared.Maths;

namespace Content.Velrivo.Shared.Blob.Chemistry;

[RegisterComponent]
[NetworkedComponent]
[AutoGenerateComponentState(true)]
public sealed partial class BlobSmokeColorComponent : Component
{
    /// <summary>
    ///     The color of the smoke
    /// </summary>
    [AutoNetworkedField]
    [ViewVariables]
    public Color Color { get; set; } = Color.White;
}
