// Stand-in for the base game's disposals: Content.Server.Disposal.Unit and .Tube.
namespace Content.Server.Disposal.Unit
{
    /// <summary>What carries flushed things through the disposal pipes.</summary>
    [RegisterComponent]
    public sealed partial class DisposalHolderComponent : Component;
}

namespace Content.Server.Disposal.Tube
{
    /// <summary>A disposal tube that passes what travels through it on.</summary>
    [RegisterComponent, Virtual]
    public partial class DisposalTransitComponent : Component;
}
