// Stand-in for the base game's stations: Content.Shared.Station.Components.
namespace Content.Shared.Station.Components;

/// <summary>A station: the grids that belong to it.</summary>
[RegisterComponent]
public sealed partial class StationDataComponent : Component
{
    [DataField]
    public HashSet<EntityUid> Grids = new();
}
