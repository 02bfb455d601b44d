using Robust.Shared.Map;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.GPS.Components;

/// <summary>
/// One row of a GPS list: a named GPS and where it is.
/// </summary>
[DataDefinition, Serializable, NetSerializable]
public partial record struct GpsEntry
{
    public GpsEntry() { }

    [DataField]
    public string Name = "";

    [DataField]
    public NetCoordinates Coordinates;
}
