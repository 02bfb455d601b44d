// Stand-in for the base game's server shuttles: Content.Server.Shuttles.Components.
namespace Content.Server.Shuttles.Components
{
    /// <summary>On the central command grid, which is no part of a station proper.</summary>
    [RegisterComponent]
    public sealed partial class StationCentcommComponent : Component;
}
