// Stand-in for the base game's zombies: Content.Shared.Zombies.
namespace Content.Shared.Zombies;

[RegisterComponent]
public sealed partial class ZombieComponent : Component;
