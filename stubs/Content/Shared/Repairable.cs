// Stand-in for the base game's repairs: Content.Shared.Repairable.
using Content.Shared.Damage;

namespace Content.Shared.Repairable;

[RegisterComponent]
public sealed partial class RepairableComponent : Component;

public sealed class RepairableSystem : EntitySystem
{
    [Dependency] private readonly DamageableSystem _damageable = default!;

    /// <summary>Takes away all the damage of the repaired entity.</summary>
    public bool ApplyRepairs(Entity<RepairableComponent> ent, EntityUid user)
    {
        if (!TryComp<DamageableComponent>(ent, out var damageable))
            return false;
        _damageable.TryChangeDamage(ent, -damageable.Damage, true, false, damageable, user);
        return true;
    }
}
