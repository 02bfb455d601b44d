// Stand-in for the base game's server stations: Content.Server.Station (stations are in Content.Shared.Station).
using Content.Shared.Station;

namespace Content.Server.Station.Components
{
    /// <summary>On a grid that is part of a station proper.</summary>
    [RegisterComponent]
    public sealed partial class BecomesStationComponent : Component;
}

namespace Content.Server.Station.Systems
{
    public sealed class StationSystem : SharedStationSystem;
}
