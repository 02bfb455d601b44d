// Stand-in for the base game's combat mode: Content.Shared.CombatMode (on or off per entity; disarms).
namespace Content.Shared.CombatMode
{
    [RegisterComponent]
    public sealed partial class CombatModeComponent : Component
    {
        [DataField]
        public bool IsInCombatMode;
    }

    public sealed class SharedCombatModeSystem : EntitySystem
    {
        public bool IsInCombatMode(EntityUid? entity, CombatModeComponent? component = null)
            => entity is { } uid && Resolve(uid, ref component, false) && component.IsInCombatMode;

        public void SetInCombatMode(EntityUid entity, bool value, CombatModeComponent? component = null)
        {
            component ??= EnsureComp<CombatModeComponent>(entity);
            component.IsInCombatMode = value;
        }
    }

    /// <summary>Raised on someone shoved by <see cref="Source"/>.</summary>
    public sealed class DisarmedEvent(EntityUid target, EntityUid source) : HandledEntityEventArgs
    {
        public EntityUid Target { get; } = target;
        public EntityUid Source { get; } = source;
    }
}
