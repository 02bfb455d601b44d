/*
 * Registered, networked component holding a target temperature and a rate, both settable from
 * prototypes.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent]
public sealed partial class ModThermalRegulatorModuleComponent : Component
{
    [DataField] public float TargetTemperature = 310.15f;

    /// <summary>
    /// Defaults to 5 when a prototype omits it.
    /// </summary>
    [DataField] public float Rate = 5f;
}
