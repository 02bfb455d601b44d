// Stand-in for the base game's arcade machines: Content.Server.Arcade.BlockGame and .SpaceVillain.
namespace Content.Server.Arcade.BlockGame
{
    [RegisterComponent]
    public sealed partial class BlockGameArcadeComponent : Component;
}

namespace Content.Server.Arcade.SpaceVillain
{
    [RegisterComponent]
    public sealed partial class SpaceVillainArcadeComponent : Component;
}
