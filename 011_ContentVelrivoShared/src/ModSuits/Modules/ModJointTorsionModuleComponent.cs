using Robust.Shared.GameStates;
using Robust.Shared.Map;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Exists on modsuits that have the Joint Torsion Implants module enabled.
/// Allows the wearer to receive power while moving.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ModJointTorsionModuleComponent : Component
{
    /// <summary>
    /// Caps tiles counted per update; with defaults at most 2 * 0.4 = 0.8 charge per update.
    /// </summary>
    [DataField]
    public float MaxTilesPerUpdate = 2f;

    /// <summary>
    /// How much charge you get per tile traveled
    /// </summary>
    [DataField]
    public float ChargePerTile = 0.4f;

    /// <summary>
    /// Null until a previous position is recorded.
    /// </summary>
    [ViewVariables]
    public MapCoordinates? LastPosition;
}
