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

    /// <summary>Raised on a mob when its state changes.</summary>
    public sealed class MobStateChangedEvent(EntityUid target, MobStateComponent component, MobState oldMobState, MobState newMobState) : EntityEventArgs
    {
        public readonly EntityUid Target = target;
        public readonly MobStateComponent Component = component;
        public readonly MobState OldMobState = oldMobState;
        public readonly MobState NewMobState = newMobState;
    }
}

namespace Content.Shared.Mobs.Components
{
    [RegisterComponent]
    public sealed partial class MobStateComponent : Component
    {
        [DataField] public MobState CurrentState = MobState.Alive;
    }
}

namespace Content.Shared.Mobs.Systems
{
    public class MobStateSystem : EntitySystem
    {
        public bool IsDead(EntityUid uid, MobStateComponent? state = null)
            => Resolve(uid, ref state, false) && state.CurrentState == MobState.Dead;

    }
}
