// Stand-in for the base game's interaction events: Content.Shared.Interaction (activating in the world, using an item on an entity, using it in hand, attempts, hugs, suicide).
using Robust.Shared.Map;
namespace Content.Shared.Interaction
{
    /// <summary>Raised on a user that activates something in the world, such as a bot's click on a target.</summary>
    public sealed class UserActivateInWorldEvent(EntityUid user, EntityUid target, bool complex) : HandledEntityEventArgs
    {
        public EntityUid User { get; } = user;
        public EntityUid Target { get; } = target;
        public bool Complex { get; } = complex;
    }

    public class SharedInteractionSystem : EntitySystem
    {
        [Dependency] private readonly SharedTransformSystem _transform = default!;

        public bool InRangeUnobstructed(Entity<TransformComponent?> origin, Entity<TransformComponent?> other, float range,
            Content.Shared.Physics.CollisionGroup collisionMask)
            => InRangeUnobstructed(origin.Owner, other.Owner, range);

        /// <summary>Within range on the same map; nothing here obstructs.</summary>
        public bool InRangeUnobstructed(EntityUid origin, EntityUid other, float range = 1.5f)
        {
            var a = _transform.GetMapCoordinates(origin);
            var b = _transform.GetMapCoordinates(other);
            return a.MapId == b.MapId && (a.Position - b.Position).Length() <= range;
        }
    }

    /// <summary>Raised on the item a user clicked with, after any interaction with the target.</summary>
    public sealed class AfterInteractEvent(EntityUid user, EntityUid used, EntityUid? target, EntityCoordinates clickLocation, bool canReach) : HandledEntityEventArgs
    {
        public EntityUid User { get; } = user;
        public EntityUid Used { get; } = used;
        public EntityUid? Target { get; } = target;
        public EntityCoordinates ClickLocation { get; } = clickLocation;
        public bool CanReach { get; } = canReach;
    }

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
    /// <summary>Raised on a user that tries to interact, with the target if there is one.</summary>
    [ByRefEvent]
    public record struct InteractionAttemptEvent(EntityUid Uid, EntityUid? Target)
    {
        public bool Cancelled;
    }

    /// <summary>Raised on a user that tries to use an item.</summary>
    public sealed class UseAttemptEvent(EntityUid uid, EntityUid used) : CancellableEntityEventArgs
    {
        public EntityUid Uid { get; } = uid;
        public EntityUid Used { get; } = used;
    }

    /// <summary>Raised on a user that tries to attack.</summary>
    public sealed class AttackAttemptEvent(EntityUid uid, EntityUid? target = null) : CancellableEntityEventArgs
    {
        public EntityUid Uid { get; } = uid;
        public EntityUid? Target { get; } = target;
    }

    /// <summary>Raised on a user that tries to drop what it holds.</summary>
    public sealed class DropAttemptEvent : CancellableEntityEventArgs;

    /// <summary>Raised on an item its holder uses in hand.</summary>
    public sealed class UseInHandEvent(EntityUid user) : HandledEntityEventArgs
    {
        public EntityUid User { get; } = user;
    }

    /// <summary>Raised on the target of a friendly interaction such as a hug; User made it.</summary>
    [ByRefEvent]
    public readonly record struct InteractionSuccessEvent(EntityUid User);

    /// <summary>Raised on a body whose player kills themselves to become a ghost; whoever acts marks it handled.</summary>
    public sealed class SuicideGhostEvent(EntityUid victim) : HandledEntityEventArgs
    {
        public readonly EntityUid Victim = victim;
    }
}

namespace Content.Shared.Interaction
{
    /// <summary>Raised on the target when a user activates it in the world.</summary>
    public sealed class ActivateInWorldEvent(EntityUid user, EntityUid target, bool complex) : HandledEntityEventArgs
    {
        public EntityUid User { get; } = user;
        public EntityUid Target { get; } = target;
        public bool Complex { get; } = complex;
    }

    /// <summary>Raised on the user when it interacts with a target bare-handed.</summary>
    public sealed class UserInteractHandEvent(EntityUid user, EntityUid target) : HandledEntityEventArgs
    {
        public EntityUid User { get; } = user;
        public EntityUid Target { get; } = target;
    }

    /// <summary>Raised on the user when it uses a held item on a target.</summary>
    public sealed class UserInteractUsingEvent(EntityUid user, EntityUid used, EntityUid target) : HandledEntityEventArgs
    {
        public EntityUid User { get; } = user;
        public EntityUid Used { get; } = used;
        public EntityUid Target { get; } = target;
    }
}

namespace Content.Shared.Interaction.Events
{
    /// <summary>Raised on both sides when one touches the other.</summary>
    public sealed class ContactInteractionEvent(EntityUid other) : HandledEntityEventArgs
    {
        public EntityUid Other = other;
    }
}

namespace Content.Shared.Interaction.Components
{
    /// <summary>An entity that answers a bare-hand interaction with a popup; when it last did.</summary>
    [RegisterComponent]
    public sealed partial class InteractionPopupComponent : Component
    {
        [ViewVariables]
        public TimeSpan LastInteractTime;
    }
}
