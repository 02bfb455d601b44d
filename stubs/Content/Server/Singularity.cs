// Stand-in for the base game's singularity and tesla ball: Content.Server.Singularity.*, Content.Server.Tesla.Components.
namespace Content.Server.Singularity.Events
{
    /// <summary>Raised on an entity an event horizon swallows.</summary>
    [ByRefEvent]
    public readonly record struct EventHorizonConsumedEntityEvent(EntityUid EventHorizonUid);
}

namespace Content.Server.Singularity.EntitySystems
{
    /// <summary>Feeds the singularity (named for event order only).</summary>
    public sealed class SingularitySystem : EntitySystem;
}

namespace Content.Server.Tesla.Components
{
    [RegisterComponent]
    public sealed partial class TeslaEnergyBallComponent : Component
    {
        [DataField]
        public float Energy;

        /// <summary>Below this the ball goes away.</summary>
        [DataField]
        public float EnergyToDespawn;
    }
}
