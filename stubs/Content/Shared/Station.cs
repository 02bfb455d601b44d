// Stand-in for the base game's station membership: Content.Shared.Station.Components.
namespace Content.Shared.Station.Components;

/// <summary>On a grid: the station it belongs to.</summary>
[RegisterComponent]
public sealed partial class StationMemberComponent : Component
{
    [ViewVariables]
    public EntityUid Station;
}
