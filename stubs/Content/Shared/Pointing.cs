// Stand-in for the base game's pointing: Content.Shared.Pointing.
namespace Content.Shared.Pointing
{
    using Content.Shared.Mobs.Systems;

    /// <summary>Raised on what was pointed at, after the pointing.</summary>
    [ByRefEvent]
    public readonly record struct AfterGotPointedAtEvent(EntityUid Pointer);

    public sealed class SharedPointingSystem : EntitySystem
    {
        [Dependency] private readonly MobStateSystem _mobState = default!;

        /// <summary>The living and awake can point.</summary>
        public bool CanPoint(EntityUid uid) => !_mobState.IsIncapacitated(uid);
    }
}
