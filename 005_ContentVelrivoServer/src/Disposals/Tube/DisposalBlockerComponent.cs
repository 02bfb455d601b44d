using Robust.Shared.GameObjects;

namespace Content.Velrivo.Server.Disposals.Tube;

/// <summary>
/// Blocks the attached entity from teleportation by the transit tube
/// </summary>
[RegisterComponent]
public sealed partial class DisposalBlockerComponent : Content.Server.Disposal.Tube.DisposalTransitComponent
{
}
