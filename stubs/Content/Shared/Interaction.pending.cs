// Stand-in for the base game's interactions: Content.Shared.Interaction (using an item on an entity, using it in hand).
namespace Content.Shared.Interaction
{
    /// <summary>Raised on the target when a user uses an item on it.</summary>
    public sealed class InteractUsingEvent(EntityUid user, EntityUid used, EntityUid target) : HandledEntityEventArgs
    {
        public EntityUid User { get; } = user;
        public EntityUid Used { get; } = used;
        public EntityUid Target { get; } = target;
    }
}

namespace Content.Shared.Interaction.Events
{
    /// <summary>Raised on an item its holder uses in hand.</summary>
    public sealed class UseInHandEvent(EntityUid user) : HandledEntityEventArgs
    {
        public EntityUid User { get; } = user;
    }
}
