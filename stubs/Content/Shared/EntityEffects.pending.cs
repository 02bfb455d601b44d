// Stand-in for the base game's entity effects: Content.Shared.EntityEffects. An effect raises its event on the target for the effect systems.
using Robust.Shared.Prototypes;

namespace Content.Shared.EntityEffects;

[ImplicitDataDefinitionForInheritors]
public abstract partial class EntityEffect
{
    public abstract void RaiseEvent(EntityUid target, IEntityManager entityManager);

    public abstract string? EntityEffectGuidebookText(IPrototypeManager prototype, IEntitySystemManager entSys);
}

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
