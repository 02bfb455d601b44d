// Stand-in for the base game's status effects: Content.Shared.StatusEffectNew. A status effect is an entity held by the container component.
using Content.Shared.StatusEffectNew.Components;
using Robust.Shared.Prototypes;

namespace Content.Shared.StatusEffectNew.Components
{
    [RegisterComponent]
    public sealed partial class StatusEffectContainerComponent : Component
    {
        public readonly HashSet<EntityUid> ActiveStatusEffects = new();
    }
}

namespace Content.Shared.StatusEffectNew
{
    public sealed class StatusEffectsSystem : EntitySystem
    {
        /// <summary>Whether one of the entity's status effects was spawned from the prototype.</summary>
        public bool HasStatusEffect(EntityUid uid, EntProtoId effectProto, StatusEffectContainerComponent? container = null)
            => Resolve(uid, ref container, false) && container.ActiveStatusEffects.Any(e => Prototype(e)?.ID == effectProto.Id);
    }
}
