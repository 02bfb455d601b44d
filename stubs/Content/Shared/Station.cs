// Stand-in for the base game's stations and their membership: Content.Shared.Station.Components.
namespace Content.Shared.Station.Components;

/// <summary>On a grid: the station it belongs to.</summary>
[RegisterComponent]
public sealed partial class StationMemberComponent : Component
{
    [ViewVariables]
    public EntityUid Station;
}

/// <summary>On a station entity.</summary>
[RegisterComponent]
public sealed partial class StationDataComponent : Component;
