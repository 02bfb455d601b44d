/*
 * Holds networked, data-configurable settings for an EMP pulse module: pulse range, energy
 * consumed, and effect duration.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent]
public sealed partial class ModEmpPulseModuleComponent : Component
{
    [DataField]
    public float Range = 4f;

    [DataField]
    public float EnergyConsumption = 100000f;

    /// <summary>
    /// Thirty seconds unless a prototype overrides it.
    /// </summary>
    [DataField]
    public TimeSpan Duration = TimeSpan.FromSeconds(30);
}
