using System.Collections.Generic;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.GPS.Components;

/// <summary>
/// Component containing every needed field for GPS
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState(true, true)]
public sealed partial class GPSComponent : Component
{
    /// <summary>
    /// NetEntUID of the GPS entity
    /// </summary>
    [DataField, AutoNetworkedField]
    public NetEntity? TrackedEntity;

    /// <summary>
    /// Checks if the entity transmitting a signal is distressed
    /// </summary>
    [DataField, AutoNetworkedField]
    public bool InDistress;

    /// <summary>
    /// Name of the component holder
    /// </summary>
    [DataField, AutoNetworkedField]
    public string GpsName = "";

    /// <summary>
    /// List containing GpsEntry structs
    /// </summary>
    [DataField, AutoNetworkedField]
    public List<GpsEntry> GpsEntries = [];

    /// <summary>
    /// Checks if the entity is transmitting
    /// </summary>
    [DataField, AutoNetworkedField]
    public bool Enabled;
}
