using Content.Velrivo.Shared.ModSuits.Systems.Modules;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
///     Speed Module component. Implementation should be inside
///     <see cref="ModSpeedModuleSystem"/>.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ModSpeedModuleComponent : Component
{
    /// <summary>
    ///     Multiplies movement speed when walking.
    /// </summary>
    [DataField]
    public float WalkModifier = 1f;
    /// <summary>
    ///     Multiplies movement speed when running.
    /// </summary>
    [DataField]
    public float SprintModifier = 1f;
}
