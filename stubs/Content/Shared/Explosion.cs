// Stand-in for the base game's explosives: Content.Shared.Explosion.
namespace Content.Shared.Explosion.Components
{
    [RegisterComponent]
    public sealed partial class ExplosiveComponent : Component;
}
