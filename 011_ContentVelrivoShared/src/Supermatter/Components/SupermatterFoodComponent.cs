using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Supermatter.Components;

/// <summary>
/// If the entity with that component collides with Supermatter - it gives it <see cref="Energy"/>.
/// </summary>
[RegisterComponent]
public sealed partial class SupermatterFoodComponent : Component
{
    /// <summary>
    /// Defaults to 1 when unset; ReadWrite allows editing at runtime through ViewVariables.
    /// </summary>
    [DataField("energy"), ViewVariables(VVAccess.ReadWrite)]
    public int Energy { get; set; } = 1;
}
