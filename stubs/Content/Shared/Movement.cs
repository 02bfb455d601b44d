// Stand-in for the base game's movement, pulling, friction and action blocking: Content.Shared.Movement, Content.Shared.Friction, Content.Shared.ActionBlocker.
using Content.Shared.Movement.Events;
using Robust.Shared.Physics.Controllers;

namespace Content.Shared.Movement.Components
{
    [Flags]
    public enum MoveButtons : byte
    {
        None = 0,
        Up = 1,
        Down = 2,
        Left = 4,
        Right = 8,
        Walk = 16,
    }

    /// <summary>A mover that keeps its facing as it moves.</summary>
    [RegisterComponent]
    public sealed partial class NoRotateOnMoveComponent : Component;

    [RegisterComponent]
    public sealed partial class InputMoverComponent : Component
    {
        public MoveButtons HeldMoveButtons = MoveButtons.None;
        public bool CanMove = true;

        /// <summary>Running rather than walking.</summary>
        public bool Sprinting = true;

        public System.Numerics.Vector2 CurTickWalkMovement;
        public System.Numerics.Vector2 CurTickSprintMovement;
    }


}

namespace Content.Shared.Movement.Events
{
    /// <summary>Raised on a body to scale the friction of the tile it stands on.</summary>
    [ByRefEvent]
    public record struct TileFrictionEvent(float Modifier);

    /// <summary>Raised on one about to speak; cancelling keeps it quiet.</summary>
    public sealed class SpeakAttemptEvent(EntityUid uid) : CancellableEntityEventArgs
    {
        public EntityUid Uid { get; } = uid;
    }

    /// <summary>Raised on a mover to ask whether it may move.</summary>
    public sealed class UpdateCanMoveEvent(EntityUid uid) : CancellableEntityEventArgs
    {
        public EntityUid Uid { get; } = uid;
    }
}

namespace Content.Shared.Movement.Systems
{
    /// <summary>Raised on a mover to gather what scales its walk and sprint speed.</summary>
    public sealed class RefreshMovementSpeedModifiersEvent : EntityEventArgs
    {
        public float WalkSpeedModifier { get; private set; } = 1f;
        public float SprintSpeedModifier { get; private set; } = 1f;

        public void ModifySpeed(float walk, float sprint)
        {
            WalkSpeedModifier *= walk;
            SprintSpeedModifier *= sprint;
        }
    }

    [RegisterComponent]
    public sealed partial class MovementSpeedModifierComponent : Component
    {
        [ViewVariables] public float WalkSpeedModifier = 1f;
        [ViewVariables] public float SprintSpeedModifier = 1f;
        [DataField] public float BaseWalkSpeed = 2.5f;
        [DataField] public float BaseSprintSpeed = 4.5f;
        [DataField] public float Acceleration = 20f;
    }

    public sealed class MovementSpeedModifierSystem : EntitySystem
    {
        public void ChangeBaseSpeed(EntityUid uid, float baseWalkSpeed, float baseSprintSpeed, float acceleration, MovementSpeedModifierComponent? move = null)
        {
            move ??= EnsureComp<MovementSpeedModifierComponent>(uid);
            move.BaseWalkSpeed = baseWalkSpeed;
            move.BaseSprintSpeed = baseSprintSpeed;
            move.Acceleration = acceleration;
            Dirty(uid, move);
        }

        public void RefreshMovementSpeedModifiers(EntityUid uid, MovementSpeedModifierComponent? move) => RefreshMovementSpeedModifiers(uid);

        public void RefreshMovementSpeedModifiers(EntityUid uid)
        {
            var ev = new RefreshMovementSpeedModifiersEvent();
            RaiseLocalEvent(uid, ev);
            var move = EnsureComp<MovementSpeedModifierComponent>(uid);
            move.WalkSpeedModifier = ev.WalkSpeedModifier;
            move.SprintSpeedModifier = ev.SprintSpeedModifier;
        }
    }

    /// <summary>Moves mobs by their input; here it only keeps whether they walk or run.</summary>
    public sealed class SharedMoverController : EntitySystem
    {
        public void SetSprinting(Entity<Content.Shared.Movement.Components.InputMoverComponent> entity, ushort subTick, bool walking)
            => entity.Comp.Sprinting = !walking;
    }
}

namespace Content.Shared.Movement.Pulling.Components
{
    [RegisterComponent]
    public sealed partial class PullerComponent : Component
    {
        public EntityUid? Pulling;
    }

    [RegisterComponent]
    public sealed partial class PullableComponent : Component
    {
        public EntityUid? Puller;
        public bool BeingPulled => Puller != null;
    }
}

namespace Content.Shared.Movement.Pulling.Systems
{
    using Content.Shared.Movement.Pulling.Components;

    /// <summary>Who pulls whom; a puller pulls one entity at a time.</summary>
    public sealed class PullingSystem : EntitySystem
    {
        public bool TryStartPull(EntityUid pullerUid, EntityUid pullableUid)
        {
            if (pullerUid == pullableUid || !Exists(pullableUid))
                return false;
            var puller = EnsureComp<PullerComponent>(pullerUid);
            var pullable = EnsureComp<PullableComponent>(pullableUid);
            if (puller.Pulling is { } old && TryComp(old, out PullableComponent? oldPullable))
                TryStopPull(old, oldPullable);
            if (pullable.Puller is { } other && TryComp(other, out PullerComponent? otherPuller))
                otherPuller.Pulling = null;
            puller.Pulling = pullableUid;
            pullable.Puller = pullerUid;
            return true;
        }

        public bool IsPulled(EntityUid uid, PullableComponent? component = null) => Resolve(uid, ref component, false) && component.BeingPulled;

        public bool TryStopPull(EntityUid pullableUid, PullableComponent pullable, EntityUid? user, bool ignoreGrab) => TryStopPull(pullableUid, pullable, user);

        public bool TryStopPull(EntityUid pullableUid, PullableComponent pullable, EntityUid? user = null)
        {
            if (pullable.Puller is not { } puller)
                return false;
            if (TryComp(puller, out PullerComponent? pullerComp))
                pullerComp.Pulling = null;
            pullable.Puller = null;
            return true;
        }
    }
}

namespace Content.Shared.Friction
{
    /// <summary>Slows bodies by the friction of their tile; nothing here has tiles, so it only orders the controllers.</summary>
    public sealed class TileFrictionController : VirtualController;

    /// <summary>Scales the friction of what stands on (or in) this entity.</summary>
    [RegisterComponent]
    public sealed partial class TileFrictionModifierComponent : Component
    {
        [DataField]
        public float Modifier = 1f;
    }
}

namespace Content.Shared.ActionBlocker
{
    using Content.Shared.Movement.Components;

    public sealed class ActionBlockerSystem : EntitySystem
    {
        /// <summary>Asks the user whether it may interact, with the target if there is one.</summary>
        /// <summary>Whether it may speak: asked with <see cref="SpeakAttemptEvent"/>.</summary>
        public bool CanSpeak(EntityUid uid)
        {
            var ev = new Content.Shared.Movement.Events.SpeakAttemptEvent(uid);
            RaiseLocalEvent(uid, ev);
            return !ev.Cancelled;
        }

        public bool CanInteract(EntityUid user, EntityUid? target)
        {
            var ev = new Content.Shared.Interaction.Events.InteractionAttemptEvent(user, target);
            RaiseLocalEvent(user, ref ev);
            return !ev.Cancelled;
        }

        /// <summary>Asks whether the mover may move and keeps the answer on its <see cref="InputMoverComponent"/>.</summary>
        public bool UpdateCanMove(EntityUid uid, InputMoverComponent? mover = null)
        {
            if (!Resolve(uid, ref mover, false))
                return false;
            var ev = new UpdateCanMoveEvent(uid);
            RaiseLocalEvent(uid, ev);
            mover.CanMove = !ev.Cancelled;
            return mover.CanMove;
        }
    }
}
