// Stand-in for the base game's status effects: Content.Shared.StatusEffectNew. A status effect is an entity held by the container component; it is applied when spawned and removed once its time ends.
using Content.Shared.StatusEffectNew.Components;
using Robust.Shared.Prototypes;

namespace Content.Shared.StatusEffectNew.Components
{
    [RegisterComponent]
    public sealed partial class StatusEffectContainerComponent : Component
    {
        public readonly HashSet<EntityUid> ActiveStatusEffects = new();
    }

    /// <summary>On a status effect entity: when it ends, if it does.</summary>
    [RegisterComponent]
    public sealed partial class StatusEffectComponent : Component
    {
        [ViewVariables]
        public TimeSpan? EndEffectTime;
    }
}

namespace Content.Shared.StatusEffectNew
{
    /// <summary>Raised on a status effect entity when it is applied to Target.</summary>
    [ByRefEvent]
    public record struct StatusEffectAppliedEvent(EntityUid Target);

    /// <summary>Raised on a status effect entity when it leaves Target.</summary>
    [ByRefEvent]
    public record struct StatusEffectRemovedEvent(EntityUid Target);

    public sealed class StatusEffectsSystem : EntitySystem
    {
        [Dependency] private readonly Robust.Shared.Timing.IGameTiming _timing = default!;

        /// <summary>Effects whose time has ended are removed and deleted.</summary>
        public override void Update(float frameTime)
        {
            var query = EntityQueryEnumerator<StatusEffectContainerComponent>();
            while (query.MoveNext(out var uid, out var container))
            {
                foreach (var effect in container.ActiveStatusEffects.ToList())
                {
                    if (CompOrNull<StatusEffectComponent>(effect)?.EndEffectTime is not { } end || end > _timing.CurTime)
                        continue;
                    container.ActiveStatusEffects.Remove(effect);
                    var ev = new StatusEffectRemovedEvent(uid);
                    RaiseLocalEvent(effect, ref ev);
                    QueueDel(effect);
                }
            }
        }

        /// <summary>Whether one of the entity's status effects was spawned from the prototype.</summary>
        public bool HasStatusEffect(EntityUid uid, EntProtoId effectProto, StatusEffectContainerComponent? container = null)
            => Resolve(uid, ref container, false) && container.ActiveStatusEffects.Any(e => Prototype(e)?.ID == effectProto.Id);

        /// <summary>The entity's effect of that prototype and when it ends.</summary>
        public bool TryGetTime(EntityUid uid, EntProtoId effectProto, out (EntityUid EffectEnt, TimeSpan? EndEffectTime) time)
        {
            time = default;
            if (!TryComp<StatusEffectContainerComponent>(uid, out var container)
                || container.ActiveStatusEffects.FirstOrDefault(e => Prototype(e)?.ID == effectProto.Id) is not { Valid: true } effect)
                return false;
            time = (effect, CompOrNull<StatusEffectComponent>(effect)?.EndEffectTime);
            return true;
        }

        /// <summary>Gives the entity the effect, spawned from its prototype if it has none, ending the duration from now.</summary>
        public bool TrySetStatusEffectDuration(EntityUid uid, EntProtoId effectProto, TimeSpan duration)
        {
            var container = EnsureComp<StatusEffectContainerComponent>(uid);
            if (!TryGetTime(uid, effectProto, out var time))
            {
                time.EffectEnt = Spawn(effectProto);
                container.ActiveStatusEffects.Add(time.EffectEnt);
                EnsureComp<StatusEffectComponent>(time.EffectEnt).EndEffectTime = _timing.CurTime + duration;
                var ev = new StatusEffectAppliedEvent(uid);
                RaiseLocalEvent(time.EffectEnt, ref ev);
                return true;
            }

            EnsureComp<StatusEffectComponent>(time.EffectEnt).EndEffectTime = _timing.CurTime + duration;
            return true;
        }
    }
}
