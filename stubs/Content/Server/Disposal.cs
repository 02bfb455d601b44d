// Stand-in for the base game's disposals: Content.Server.Disposal.Unit.
namespace Content.Server.Disposal.Unit;

/// <summary>What carries flushed things through the disposal pipes.</summary>
[RegisterComponent]
public sealed partial class DisposalHolderComponent : Component;
