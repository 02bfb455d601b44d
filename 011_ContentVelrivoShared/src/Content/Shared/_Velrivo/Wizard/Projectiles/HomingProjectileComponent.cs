using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Shared._Velrivo.Wizard.Projectiles;

/// <summary>
/// A projectile that homes in on <see cref="Target"/>.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class HomingProjectileComponent : Component
{
    [DataField, AutoNetworkedField]
    public EntityUid? Target;
}
