// Stand-in for the base game's server power: Content.Server.Power.Components and .EntitySystems (a receiver's powered state is kept, not computed from a grid).
using Content.Server.Power.Components;

namespace Content.Server.Power.Components
{
    [RegisterComponent]
    public sealed partial class ApcPowerReceiverComponent : Component
    {
        [DataField]
        public bool Powered = true;
    }
}

namespace Content.Server.Power.EntitySystems
{
    public sealed class PowerReceiverSystem : EntitySystem
    {
        /// <summary>Without a receiver an entity has no power.</summary>
        public bool IsPowered(EntityUid uid) => TryComp<ApcPowerReceiverComponent>(uid, out var receiver) && receiver.Powered;
    }
}
