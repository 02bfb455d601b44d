using Robust.Shared.GameStates;
using Robust.Shared.Maths;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Lights the suit part in <see cref="Slot"/> while the module is on. Unset values keep the light's own.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ModLightModuleComponent : Component
{
    [DataField]
    public string Slot = "head";

    [DataField]
    public float? Radius;

    [DataField]
    public float? Energy;

    [DataField]
    public Color? Color;
}
