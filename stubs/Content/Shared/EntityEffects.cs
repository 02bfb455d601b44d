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

        /// <summary>The effect's line in the guidebook, or null for none.</summary>
        public virtual string? EntityEffectGuidebookText(IPrototypeManager prototype, IEntitySystemManager entSys) => null;
    }

    public abstract partial class EntityEffectBase<T> : EntityEffect where T : EntityEffectBase<T>;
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
