using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.MaterialEnergy;

/// <summary>
/// Allows to add or extract material from this mob/thing to a certain material entity
/// </summary>
[RegisterComponent]
public sealed partial class MaterialEnergyComponent : Component
{
    /// <summary>
    /// Read from configuration and may be null when unset or empty when listed with no entries.
    /// </summary>
    [DataField]
    public List<string>? MaterialWhiteList;
}
