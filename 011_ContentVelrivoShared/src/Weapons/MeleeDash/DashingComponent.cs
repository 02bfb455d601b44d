using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Weapons.MeleeDash;

/// <summary>
/// Will handle dash with specified weapon upon attacking
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState(false)]
public sealed partial class DashingComponent : Component
{
    [DataField, AutoNetworkedField]
    public EntityUid? Weapon;

    /// <summary>
    /// Already-struck entities; a set, so none is hit twice.
    /// </summary>
    [DataField, AutoNetworkedField]
    public HashSet<EntityUid> HitEntities = [];

    /// <summary>
    /// Fixture ids changed during the dash, kept for restoring afterwards.
    /// </summary>
    [DataField, AutoNetworkedField]
    public List<string> ChangedFixtures = [];
}
