// Stand-in for the base game's server shuttles: Content.Server.Shuttles (the emergency shuttle that takes the crew away, and the central command grid).
using Content.Server.Shuttles.Components;

namespace Content.Server.Shuttles.Components
{
    /// <summary>Marks the grid that takes the crew away at the end of the round.</summary>
    [RegisterComponent]
    public sealed partial class EmergencyShuttleComponent : Component;

    /// <summary>On the central command grid, which is no part of a station proper.</summary>
    [RegisterComponent]
    public sealed partial class StationCentcommComponent : Component;
}

namespace Content.Server.Shuttles.Systems
{
    public sealed class EmergencyShuttleSystem : EntitySystem
    {
        /// <summary>Whether the entity is aboard the emergency shuttle.</summary>
        public bool IsTargetEscaping(EntityUid target) => Transform(target).GridUid is { } grid && HasComp<EmergencyShuttleComponent>(grid);
    }
}
