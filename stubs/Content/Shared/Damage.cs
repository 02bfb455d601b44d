// Stand-in for the base game's damage: Content.Shared.Damage.
using Content.Velrivo.Maths.FixedPoint;
using Robust.Shared.Prototypes;

namespace Content.Shared.Damage.Prototypes
{
    [Prototype]
    public sealed partial class DamageModifierSetPrototype : IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;
    }
}

namespace Content.Shared.Damage
{

    /// <summary>Damage by damage type id.</summary>
    [DataDefinition]
    public sealed partial class DamageSpecifier
    {
        [DataField("types")]
        public Dictionary<string, FixedPoint2> DamageDict = new();

        public FixedPoint2 GetTotal()
        {
            var total = FixedPoint2.Zero;
            foreach (var value in DamageDict.Values)
                total += value;
            return total;
        }

        public static DamageSpecifier operator -(DamageSpecifier damage)
        {
            var negated = new DamageSpecifier();
            foreach (var (type, value) in damage.DamageDict)
                negated.DamageDict[type] = -value;
            return negated;
        }
    }

    [RegisterComponent]
    public sealed partial class DamageableComponent : Component
    {
        [DataField]
        public DamageSpecifier Damage = new();
    }

    public sealed class DamageableSystem : EntitySystem
    {
        /// <summary>Adds the damage type by type, never below zero; returns what changed, or null when nothing could.</summary>
        public DamageSpecifier? TryChangeDamage(EntityUid? uid,
            DamageSpecifier damage,
            bool ignoreResistances = false,
            bool interruptsDoAfters = true,
            DamageableComponent? damageable = null,
            EntityUid? origin = null,
            bool ignoreGlobalModifiers = false)
        {
            if (uid is not { } target || !Resolve(target, ref damageable, false))
                return null;

            var delta = new DamageSpecifier();
            foreach (var (type, value) in damage.DamageDict)
            {
                var old = damageable.Damage.DamageDict.GetValueOrDefault(type);
                var now = old + value > FixedPoint2.Zero ? old + value : FixedPoint2.Zero;
                damageable.Damage.DamageDict[type] = now;
                if (now != old)
                    delta.DamageDict[type] = now - old;
            }

            Dirty(target, damageable);
            if (delta.DamageDict.Count > 0)
                RaiseLocalEvent(target, new Systems.DamageChangedEvent(delta.DamageDict.Values.Any(v => v > FixedPoint2.Zero), origin));
            return delta;
        }
    }
}

namespace Content.Shared.Damage.Systems
{
    /// <summary>Raised on an entity whose damage changed; Origin is whoever caused it.</summary>
    public sealed class DamageChangedEvent(bool damageIncreased, EntityUid? origin) : EntityEventArgs
    {
        public readonly bool DamageIncreased = damageIncreased;
        public readonly EntityUid? Origin = origin;
    }
}
