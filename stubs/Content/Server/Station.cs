// Stand-in for the base game's server stations: Content.Server.Station (a station is an entity; its grids are members of it).
using Content.Shared.Station.Components;

namespace Content.Server.Station.Components
{
    /// <summary>On a grid that is part of a station proper.</summary>
    [RegisterComponent]
    public sealed partial class BecomesStationComponent : Component;
}

namespace Content.Server.Station.Systems
{
    public sealed class StationSystem : EntitySystem
    {
        /// <summary>The station itself, or the station whose member the entity's grid is.</summary>
        public EntityUid? GetOwningStation(EntityUid? entity, TransformComponent? xform = null)
        {
            if (entity is not { } uid || !Exists(uid))
                return null;
            if (HasComp<StationDataComponent>(uid))
                return uid;
            return CompOrNull<StationMemberComponent>(Transform(uid).GridUid)?.Station;
        }
    }
}
