using Robust.Shared.Analyzers;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Weapons.MissChance;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class MissChanceComponent : Component
{
    /// <summary>
    /// Fraction, not percent: 0.35 misses 35%; prototypes can override, clients get synced.
    /// </summary>
    [DataField, AutoNetworkedField]
    public float Chance = 0.35f; // miss 35% of the time, you suck at shooting at things
}
