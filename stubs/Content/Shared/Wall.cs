// Stand-in for the base game's wall mounts: Content.Shared.Wall.
namespace Content.Shared.Wall
{
    /// <summary>Hangs on a wall.</summary>
    [RegisterComponent]
    public sealed partial class WallMountComponent : Component;
}
