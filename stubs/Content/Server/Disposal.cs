// Stand-in for the base game's disposal tubes: Content.Server.Disposal.Tube.
namespace Content.Server.Disposal.Tube;

/// <summary>A disposal tube that passes what travels through it on.</summary>
[RegisterComponent, Virtual]
public partial class DisposalTransitComponent : Component;
