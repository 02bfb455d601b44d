// Stand-in for the base game's damage: Content.Shared.Damage.
using Content.Shared.Damage.Prototypes;
using Content.Shared.Damage.Systems;
using Content.Velrivo.Maths.FixedPoint;
using Robust.Shared.Prototypes;

namespace Content.Shared.Damage.Prototypes
{
    /// <summary>A named set of damage modifiers.</summary>
    [Prototype]
    public sealed partial class DamageModifierSetPrototype : DamageModifierSet, IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;
    }

    [Prototype]
    public sealed partial class DamageTypePrototype : IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;
    }
}

namespace Content.Shared.Damage
{

    /// <summary>Damage by damage type id.</summary>
    [DataDefinition, Serializable]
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

        /// <summary>Each type's damage less its flat reduction (never below zero), times its coefficient.</summary>
        public static DamageSpecifier ApplyModifierSet(DamageSpecifier damage, DamageModifierSet modifiers)
        {
            var result = new DamageSpecifier();
            foreach (var (type, value) in damage.DamageDict)
            {
                var amount = value;
                if (amount > FixedPoint2.Zero && modifiers.FlatReduction.TryGetValue(type, out var flat))
                    amount = amount - flat > FixedPoint2.Zero ? amount - flat : FixedPoint2.Zero;
                if (modifiers.Coefficients.TryGetValue(type, out var coefficient))
                    amount *= coefficient;
                result.DamageDict[type] = amount;
            }

            return result;
        }

        public static DamageSpecifier operator *(DamageSpecifier damage, float factor)
        {
            var result = new DamageSpecifier();
            foreach (var (type, value) in damage.DamageDict)
                result.DamageDict[type] = value * factor;
            return result;
        }

        public static DamageSpecifier operator -(DamageSpecifier damage)
        {
            var negated = new DamageSpecifier();
            foreach (var (type, value) in damage.DamageDict)
                negated.DamageDict[type] = -value;
            return negated;
        }
    }

    /// <summary>Resistances: damage types multiplied by a coefficient after a flat reduction.</summary>
    [DataDefinition]
    public partial class DamageModifierSet
    {
        [DataField]
        public Dictionary<ProtoId<DamageTypePrototype>, float> Coefficients = new();

        [DataField]
        public Dictionary<ProtoId<DamageTypePrototype>, float> FlatReduction = new();

        [DataField]
        public bool IgnoreArmorPierceFlags;
    }

    [RegisterComponent]
    public sealed partial class DamageableComponent : Component
    {
        [DataField]
        public DamageSpecifier Damage = new();

        public FixedPoint2 TotalDamage => Damage.GetTotal();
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
            bool ignoreGlobalModifiers = false,
            Content.Shared._Shitmed.Targeting.TargetBodyPart? targetPart = null,
            Content.Shared._Shitmed.Damage.SplitDamageBehavior splitDamage = Content.Shared._Shitmed.Damage.SplitDamageBehavior.Split)
        {
            if (uid is not { } target || !Resolve(target, ref damageable, false))
                return null;

            // Only the modify event changes the damage here. The real system first applies the
            // damageable's own modifier set. interruptsDoAfters, ignoreGlobalModifiers, targetPart
            // and splitDamage are accepted but ignored.
            if (!ignoreResistances)
            {
                var modify = new DamageModifyEvent(damage, origin, target);
                RaiseLocalEvent(target, modify);
                damage = modify.Damage;
            }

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
                RaiseLocalEvent(target, new DamageChangedEvent(delta, delta.DamageDict.Values.Any(v => v > FixedPoint2.Zero), origin));
            return delta;
        }
    }
}

namespace Content.Shared.Damage.ForceSay
{
    internal static class NamespaceMarker;
}

namespace Content.Shared.Damage.Systems
{
    /// <summary>Raised on an entity about to take damage, so what it wears or is can change the amount.</summary>
    public sealed class DamageModifyEvent(DamageSpecifier damage, EntityUid? origin, EntityUid target) : EntityEventArgs
    {
        public DamageSpecifier Damage = damage;
        public readonly EntityUid? Origin = origin;
        public readonly EntityUid Target = target;
    }

    /// <summary>Raised on an entity after its damage changed.</summary>
    public sealed class DamageChangedEvent(DamageSpecifier delta, bool damageIncreased, EntityUid? origin) : EntityEventArgs
    {
        public readonly DamageSpecifier DamageDelta = delta;
        public readonly bool DamageIncreased = damageIncreased;
        public readonly EntityUid? Origin = origin;
    }

    public sealed class SharedStaminaSystem : EntitySystem
    {
        /// <summary>Adds stamina damage; at the crit threshold the entity is in stamina crit.</summary>
        public void TakeStaminaDamage(EntityUid uid, float value, Components.StaminaComponent? component = null, EntityUid? source = null)
        {
            if (!Resolve(uid, ref component, false))
                return;
            // Reaching the threshold only sets Critical here, and a later call that drops below it
            // clears Critical again. The real system also knocks the entity down and lets stamina
            // damage decay over time; neither happens in this stub.
            component.StaminaDamage = MathF.Max(0f, component.StaminaDamage + value);
            component.Critical = component.StaminaDamage >= component.CritThreshold;
            Dirty(uid, component);
        }
    }
}

namespace Content.Shared.Damage.Components
{
    [RegisterComponent]
    public sealed partial class StaminaComponent : Component
    {
        [DataField]
        public float CritThreshold = 100f;

        [ViewVariables]
        public float StaminaDamage;

        [ViewVariables]
        public bool Critical;
    }


    /// <summary>Modifier sets that scale the damage the entity takes, by set id.</summary>
    [RegisterComponent]
    public sealed partial class DamageProtectionBuffComponent : Component
    {
        public Dictionary<ProtoId<DamageModifierSetPrototype>, DamageModifierSetPrototype> Modifiers = new();
    }

    /// <summary>Damage dealt to the entity over time.</summary>
    [RegisterComponent]
    public sealed partial class PassiveDamageComponent : Component
    {
        [DataField]
        public DamageSpecifier Damage = new();
    }

    public sealed class DamageProtectionBuffSystem : EntitySystem
    {
        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<DamageProtectionBuffComponent, Content.Shared.Damage.Systems.DamageModifyEvent>(OnDamageModify);
        }

        private void OnDamageModify(Entity<DamageProtectionBuffComponent> ent, ref Content.Shared.Damage.Systems.DamageModifyEvent args)
        {
            foreach (var modifier in ent.Comp.Modifiers.Values)
                args.Damage = DamageSpecifier.ApplyModifierSet(args.Damage, modifier);
        }
    }
}
