// Stand-in for the base game's server power: Content.Server.Power.Components (a receiver's powered state is kept, not computed from a grid).
namespace Content.Server.Power.Components
{
    [RegisterComponent]
    public sealed partial class ApcPowerReceiverComponent : Component
    {
        [DataField]
        public bool Powered = true;
    }
}
