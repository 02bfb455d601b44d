// Stand-in for the base game's interaction events: Content.Shared.Interaction (activating in the world, using an item on an entity, using it in hand, attempts, hugs, suicide, turning to face).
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
        [Dependency] private readonly Robust.Shared.Timing.IGameTiming _timing = default!;

        public bool InRangeUnobstructed(Entity<TransformComponent?> origin, Entity<TransformComponent?> other, float range,
            Content.Shared.Physics.CollisionGroup collisionMask)
            => InRangeUnobstructed(origin.Owner, other.Owner, range);

        /// <summary>Within range on the same map; nothing here obstructs.</summary>
        public bool InRangeUnobstructed(EntityUid origin, EntityUid other, float range = 1.5f)
        {
            var a = _transform.GetMapCoordinates(origin);
            var b = _transform.GetMapCoordinates(other);
            return a.InRange(b, range);
        }

        public bool InRangeAndAccessible(Entity<TransformComponent?> user, Entity<TransformComponent?> target, float range = 1.5f)
            => InRangeUnobstructed(user.Owner, target.Owner, range);

        /// <summary>
        /// A click on the world: a click on the held item uses it in hand; with a held item, it is used on the target (a use that is handled touches it; otherwise it is after-interacted at the spot);
        /// bare-handed, the target is touched: an item is picked up, and one with an interaction popup counts it as a friendly interaction.
        /// </summary>
        public void UserInteraction(EntityUid user, EntityCoordinates coordinates, EntityUid? target, bool checkCanInteract = true, bool checkAccess = true)
        {
            var used = EntityManager.System<Content.Shared.Hands.EntitySystems.SharedHandsSystem>().GetActiveItem(user);
            if (used != null && target == used)
            {
                UseInHandInteraction(user, used.Value);
                return;
            }

            if (used is { } item)
            {
                if (target is { } t)
                {
                    RaiseLocalEvent(user, new UserInteractUsingEvent(user, item, t));
                    var interact = new InteractUsingEvent(user, item, t);
                    RaiseLocalEvent(t, interact);
                    if (interact.Handled)
                    {
                        RaiseLocalEvent(t, new Content.Shared.Interaction.Events.ContactInteractionEvent(user));
                        RaiseLocalEvent(user, new Content.Shared.Interaction.Events.ContactInteractionEvent(t));
                        return;
                    }
                }
                RaiseLocalEvent(item, new AfterInteractEvent(user, item, target, coordinates, target == null || InRangeUnobstructed(user, target.Value)));
                return;
            }

            if (target is not { } touched)
                return;
            // The target's interaction popup takes the touch first, so the user's hand event sees it asked.
            if (TryComp<Content.Shared.Interaction.Components.InteractionPopupComponent>(touched, out var popup))
            {
                popup.LastInteractTime = _timing.CurTime;
                var success = new Content.Shared.Interaction.Events.InteractionSuccessEvent(user);
                RaiseLocalEvent(touched, ref success);
            }
            RaiseLocalEvent(user, new UserInteractHandEvent(user, touched));
            RaiseLocalEvent(touched, new InteractHandEvent(user, touched));
            RaiseLocalEvent(touched, new Content.Shared.Interaction.Events.ContactInteractionEvent(user));
            RaiseLocalEvent(user, new Content.Shared.Interaction.Events.ContactInteractionEvent(touched));
            if (HasComp<Content.Shared.Item.ItemComponent>(touched))
                EntityManager.System<Content.Shared.Hands.EntitySystems.SharedHandsSystem>().TryPickupAnyHand(user, touched);
        }

        /// <summary>Activates the target, as a use key press on it.</summary>
        public bool InteractionActivate(EntityUid user, EntityUid used, bool checkCanInteract = true, bool checkUseDelay = true,
            bool checkCanUse = true, bool? complexInteractions = null, bool checkDeletion = false)
        {
            var ev = new ActivateInWorldEvent(user, used, complexInteractions ?? true);
            RaiseLocalEvent(used, ev, true);
            return ev.Handled;
        }

        /// <summary>Uses the held item in hand; a use that is handled touches it.</summary>
        public bool UseInHandInteraction(EntityUid user, EntityUid used, bool checkCanUse = true, bool checkCanInteract = true, bool checkUseDelay = true)
        {
            var ev = new Content.Shared.Interaction.Events.UseInHandEvent(user);
            RaiseLocalEvent(used, ev, true);
            if (ev.Handled)
            {
                RaiseLocalEvent(used, new Content.Shared.Interaction.Events.ContactInteractionEvent(user));
                RaiseLocalEvent(user, new Content.Shared.Interaction.Events.ContactInteractionEvent(used));
            }
            return ev.Handled;
        }

        /// <summary>Runs the target's first alternative verb.</summary>
        public bool AltInteract(EntityUid user, EntityUid target)
        {
            var ev = new Content.Shared.Verbs.GetVerbsEvent<Content.Shared.Verbs.AlternativeVerb>(user, target, null, true, true);
            RaiseLocalEvent(target, ev);
            if (ev.Verbs.Min is not { Disabled: false } verb)
                return false;
            verb.Act?.Invoke();
            return true;
        }
    }

    public sealed class RotateToFaceSystem : EntitySystem
    {
        [Dependency] private readonly SharedTransformSystem _transform = default!;

        public bool TryFaceAngle(EntityUid user, Angle diffAngle, TransformComponent? xform = null)
        {
            (xform ?? Transform(user)).LocalRotation = diffAngle;
            return true;
        }

        /// <summary>Turns the user to face the map position.</summary>
        public bool TryFaceCoordinates(EntityUid user, System.Numerics.Vector2 coordinates, TransformComponent? xform = null)
        {
            var diff = coordinates - _transform.GetWorldPosition(user);
            if (diff.LengthSquared() <= 0.0001f)
                return false;
            (xform ?? Transform(user)).LocalRotation = diff.ToWorldAngle();
            return true;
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

    /// <summary>Raised on the target a user touches bare-handed.</summary>
    public sealed class InteractHandEvent(EntityUid user, EntityUid target) : HandledEntityEventArgs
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

    /// <summary>Cannot be let go of.</summary>
    [RegisterComponent]
    public sealed partial class UnremoveableComponent : Component;
}
