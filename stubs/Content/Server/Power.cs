// Stand-in for the base game's server power: Content.Server.Power (what a machine draws and what a generator supplies).
using Content.Server.Power.Components;

namespace Content.Server.Power.Components
{
    /// <summary>A machine that draws power; Powered while its network feeds it.</summary>
    [RegisterComponent]
    public sealed partial class ApcPowerReceiverComponent : Component
    {
        [DataField]
        public bool Powered;
    }

    /// <summary>A generator; CurrentSupply is what it gives its network now, in watts.</summary>
    [RegisterComponent]
    public sealed partial class PowerSupplierComponent : Component
    {
        [DataField]
        public float CurrentSupply;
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
