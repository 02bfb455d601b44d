// Stand-in for the base game's server shuttles: Content.Server.Shuttles (the emergency shuttle that takes the crew away).
using Content.Server.Shuttles.Components;

namespace Content.Server.Shuttles.Components
{
    /// <summary>Marks the grid that takes the crew away at the end of the round.</summary>
    [RegisterComponent]
    public sealed partial class EmergencyShuttleComponent : Component;
}

namespace Content.Server.Shuttles.Systems
{
    public sealed class EmergencyShuttleSystem : EntitySystem
    {
        /// <summary>Whether the entity is aboard the emergency shuttle.</summary>
        public bool IsTargetEscaping(EntityUid target) => Transform(target).GridUid is { } grid && HasComp<EmergencyShuttleComponent>(grid);
    }
}
