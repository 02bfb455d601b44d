// Stand-in for the base game's entity effects: Content.Shared.EntityEffects.
using Content.Shared.Damage;
using Robust.Shared.Prototypes;

namespace Content.Shared.EntityEffects
{
    [ImplicitDataDefinitionForInheritors]
    public abstract partial class EntityEffect
    {
        [DataField]
        public float Probability = 1f;

        /// <summary>What must hold of the target for the effect to apply.</summary>
        [DataField]
        public Content.Shared.EntityConditions.EntityCondition[]? Conditions;

        /// <summary>The effect's line in the guidebook, or null for none.</summary>
        public virtual string? EntityEffectGuidebookText(IPrototypeManager prototype, IEntitySystemManager entSys) => null;

        public abstract void RaiseEvent(EntityUid target, IEntityManager entityManager);
    }

    /// <summary>An effect raises its event on the target for the effect systems.</summary>
    public abstract partial class EntityEffectBase<T> : EntityEffect where T : EntityEffectBase<T>
    {
        public override void RaiseEvent(EntityUid target, IEntityManager entityManager)
        {
            var ev = new EntityEffectEvent<T>((T) this);
            entityManager.RaiseLocalEvent(target, ref ev);
        }
    }

    [ByRefEvent]
    public readonly record struct EntityEffectEvent<T>(T Effect) where T : EntityEffectBase<T>;

    /// <summary>Applies the effect to entities with <typeparamref name="TComp"/>.</summary>
    public abstract class EntityEffectSystem<TComp, TEffect> : EntitySystem
        where TComp : IComponent where TEffect : EntityEffectBase<TEffect>
    {
        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<TComp, EntityEffectEvent<TEffect>>(Effect);
        }

        protected abstract void Effect(Entity<TComp> entity, ref EntityEffectEvent<TEffect> args);
    }

    public class SharedEntityEffectsSystem : EntitySystem
    {
        public bool TryApplyEffect(EntityUid target, EntityEffect effect)
        {
            if (!Exists(target))
                return false;
            effect.RaiseEvent(target, EntityManager);
            return true;
        }
    }
}

namespace Content.Shared.EntityEffects.Effects
{
    /// <summary>Changes the damage of the target by this much.</summary>
    public sealed partial class HealthChange : EntityEffectBase<HealthChange>
    {
        [DataField(required: true)]
        public DamageSpecifier Damage = default!;
    }
}
