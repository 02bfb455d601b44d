// Stand-in for the base game's entity conditions: Content.Shared.EntityConditions. A condition raises its event on the target and reads the answer.
using Robust.Shared.Prototypes;

namespace Content.Shared.EntityConditions
{
    [ImplicitDataDefinitionForInheritors]
    public abstract partial class EntityCondition
    {
        /// <summary>Passes when the check fails.</summary>
        [DataField] public bool Inverted;

        /// <summary>Raises the condition's event on the target; true when a system answered true.</summary>
        public abstract bool RaiseEvent(EntityUid target, IEntityManager entityManager);

        public abstract string EntityConditionGuidebookText(IPrototypeManager prototype);
    }

    public abstract partial class EntityConditionBase<T> : EntityCondition where T : EntityConditionBase<T>
    {
        public override bool RaiseEvent(EntityUid target, IEntityManager entityManager)
        {
            var ev = new EntityConditionEvent<T>((T) this);
            entityManager.RaiseLocalEvent(target, ref ev);
            return ev.Result;
        }
    }

    [ByRefEvent]
    public record struct EntityConditionEvent<T>(T Condition) where T : EntityConditionBase<T>
    {
        public bool Result;
    }

    /// <summary>Answers the condition for entities with <typeparamref name="TComp"/>.</summary>
    public abstract class EntityConditionSystem<TComp, TCondition> : EntitySystem
        where TComp : IComponent where TCondition : EntityConditionBase<TCondition>
    {
        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<TComp, EntityConditionEvent<TCondition>>(Condition);
        }

        protected abstract void Condition(Entity<TComp> entity, ref EntityConditionEvent<TCondition> args);
    }

    public class SharedEntityConditionsSystem : EntitySystem
    {
        public bool TryCondition(EntityUid target, EntityCondition condition)
            => condition.RaiseEvent(target, EntityManager) != condition.Inverted;

        /// <summary>True when every condition passes (and when there are none).</summary>
        public bool TryConditions(EntityUid target, EntityCondition[]? conditions)
            => conditions == null || conditions.All(c => TryCondition(target, c));

        /// <summary>True when any condition passes.</summary>
        public bool TryAnyCondition(EntityUid target, EntityCondition[] conditions)
            => conditions.Any(c => TryCondition(target, c));
    }
}

namespace Content.Shared.EntityConditions.Conditions
{
    internal static class NamespaceMarker;
}

namespace Content.Shared.EntityConditions.Conditions.Body
{
    /// <summary>Holds when the target's metabolizer is one of the types.</summary>
    public sealed partial class MetabolizerTypeCondition : EntityConditionBase<MetabolizerTypeCondition>
    {
        [DataField]
        public List<string> Type = new();

        public override string EntityConditionGuidebookText(IPrototypeManager prototype) => string.Join(", ", Type);
    }
}
