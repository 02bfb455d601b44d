// Stand-in for the base game's ghosts: Content.Shared.Ghost.
namespace Content.Shared.Ghost;

[RegisterComponent]
public sealed partial class GhostComponent : Component;
