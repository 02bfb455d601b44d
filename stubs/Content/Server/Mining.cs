// Stand-in for the base game's meteors: Content.Server.Mining.
namespace Content.Server.Mining;

[RegisterComponent]
public sealed partial class MeteorComponent : Component;
