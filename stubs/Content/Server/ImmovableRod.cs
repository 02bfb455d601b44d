// Stand-in for the base game's immovable rod: Content.Server.ImmovableRod.
namespace Content.Server.ImmovableRod;

[RegisterComponent]
public sealed partial class ImmovableRodComponent : Component;
