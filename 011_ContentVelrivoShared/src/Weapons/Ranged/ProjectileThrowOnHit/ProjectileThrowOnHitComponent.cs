using Content.Shared.Throwing;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Weapons.Ranged.ProjectileThrowOnHit;

/// <summary>
/// Throws the projectile on hit. Or throws whatever entity the projectile hits.
/// Unanchors the items on its vector.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ProjectileThrowOnHitComponent : Component
{
    /// <summary>
    /// How strongly anchored objects are loosened; each field here is synced from server to client.
    /// </summary>
    [DataField, AutoNetworkedField]
    public ThrowingUnanchorStrength UnanchorOnHit;
    [DataField, AutoNetworkedField]
    public float Speed = 10f;

    [DataField, AutoNetworkedField]
    public float Distance = 20f;

    /// <summary>
    /// Optional stun time, null unless set in data.
    /// </summary>
    [DataField, AutoNetworkedField]
    public TimeSpan? StunTime;
}
