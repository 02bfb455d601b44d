// Stand-in for the base game's mob states: Content.Shared.Mobs.
using Content.Shared.Mobs.Components;

namespace Content.Shared.Mobs
{
    public enum MobState : byte
    {
        Invalid = 0,
        Alive,
        Critical,
        Dead,
    }

    /// <summary>Raised on a mob, and broadcast, when its state changes; Origin is whoever caused it.</summary>
    public sealed class MobStateChangedEvent(EntityUid target, MobStateComponent component, MobState oldMobState, MobState newMobState, EntityUid? origin = null) : EntityEventArgs
    {
        public readonly EntityUid Target = target;
        public readonly MobStateComponent Component = component;
        public readonly MobState OldMobState = oldMobState;
        public readonly MobState NewMobState = newMobState;
        public readonly EntityUid? Origin = origin;
    }
}

namespace Content.Shared.Mobs.Components
{
    [RegisterComponent]
    public sealed partial class MobStateComponent : Component
    {
        [DataField]
        public MobState CurrentState = MobState.Alive;
    }
}

namespace Content.Shared.Mobs.Systems
{
    public class MobStateSystem : EntitySystem
    {
        public bool IsDead(EntityUid uid, MobStateComponent? state = null)
            => Resolve(uid, ref state, false) && state.CurrentState == MobState.Dead;

        public bool IsCritical(EntityUid target, MobStateComponent? component = null)
            => Resolve(target, ref component, false) && component.CurrentState == MobState.Critical;

        public bool IsAlive(EntityUid target, MobStateComponent? component = null)
            => Resolve(target, ref component, false) && component.CurrentState == MobState.Alive;

        /// <summary>Critical or dead.</summary>
        public bool IsIncapacitated(EntityUid target, MobStateComponent? component = null)
            => Resolve(target, ref component, false) && component.CurrentState is MobState.Critical or MobState.Dead;

        public bool IsInvalidState(EntityUid target, MobStateComponent? component = null)
            => Resolve(target, ref component, false) && component.CurrentState == MobState.Invalid;

        /// <summary>Sets the state and raises <see cref="MobStateChangedEvent"/> on the mob, and broadcast, when it changes.</summary>
        public void ChangeMobState(EntityUid entity, MobState mobState, MobStateComponent? component = null, EntityUid? origin = null)
        {
            if (!Resolve(entity, ref component, false) || component.CurrentState == mobState)
                return;
            var old = component.CurrentState;
            component.CurrentState = mobState;
            RaiseLocalEvent(entity, new MobStateChangedEvent(entity, component, old, mobState, origin), true);
        }
    }
}

namespace Content.Shared.Mobs
{
    /// <summary>Raised on a mob in critical state that chooses to die; whoever handles it marks it.</summary>
    [ByRefEvent]
    public record struct CritSuccumbEvent
    {
        public bool Handled;
    }
}

namespace Content.Shared.Mobs.Components
{
    /// <summary>The damage totals at which a mob enters each state.</summary>
    [RegisterComponent]
    public sealed partial class MobThresholdsComponent : Component
    {
        [DataField]
        public SortedDictionary<Content.Velrivo.Maths.FixedPoint.FixedPoint2, MobState> Thresholds = new();
    }
}

namespace Content.Shared.Mobs.Systems
{
    /// <summary>Moves a mob to the state of the highest threshold its damage has reached.</summary>
    public sealed class MobThresholdSystem : EntitySystem
    {
        [Dependency] private readonly MobStateSystem _mobState = default!;

        public override void Initialize() => SubscribeLocalEvent<MobThresholdsComponent, Content.Shared.Damage.Systems.DamageChangedEvent>(OnDamaged);

        private void OnDamaged(Entity<MobThresholdsComponent> ent, ref Content.Shared.Damage.Systems.DamageChangedEvent args)
        {
            var total = CompOrNull<Content.Shared.Damage.DamageableComponent>(ent)?.TotalDamage;
            var state = MobState.Alive;
            foreach (var (threshold, thresholdState) in ent.Comp.Thresholds)
                if (total >= threshold)
                    state = thresholdState;
            _mobState.ChangeMobState(ent, state, origin: args.Origin);
        }
    }
}
