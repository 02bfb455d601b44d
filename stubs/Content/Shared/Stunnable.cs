// Stand-in for the base game's stuns and stun batons, standing, gravity, buckling, snares and slips: Content.Shared.Stunnable, .Standing, .Gravity, .Buckle, .Ensnaring, .Slippery.
using Content.Shared.Stunnable;
using Robust.Shared.Timing;

namespace Content.Shared.Stunnable
{
    /// <summary>Someone stunned stays so until <see cref="Until"/>.</summary>
    [RegisterComponent]
    public sealed partial class StunnedComponent : Component
    {
        [ViewVariables]
        public TimeSpan Until;
    }

    [RegisterComponent]
    public sealed partial class StunbatonComponent : Component;

    /// <summary>Someone knocked down lies until <see cref="Until"/>.</summary>
    [RegisterComponent]
    public sealed partial class KnockedDownComponent : Component
    {
        [ViewVariables]
        public TimeSpan Until;

        /// <summary>Whether it gets up by itself when the time is over.</summary>
        [ViewVariables]
        public bool AutoStand = true;
    }

    [ByRefEvent]
    public record struct KnockDownAttemptEvent(TimeSpan Time)
    {
        public bool Cancelled;
    }

    public class SharedStunSystem : EntitySystem
    {
        [Dependency] private readonly IGameTiming _timing = default!;

        public override void Update(float frameTime)
        {
            var query = EntityQueryEnumerator<KnockedDownComponent>();
            while (query.MoveNext(out var uid, out var down))
            {
                if (_timing.CurTime >= down.Until && down.AutoStand)
                    RemCompDeferred<KnockedDownComponent>(uid);
            }

            var stuns = EntityQueryEnumerator<StunnedComponent>();
            while (stuns.MoveNext(out var uid, out var stun))
            {
                if (_timing.CurTime >= stun.Until)
                    RemCompDeferred<StunnedComponent>(uid);
            }
        }

        /// <summary>Stuns the entity until the time from now, or longer if it already is.</summary>
        public bool TryUpdateStunDuration(EntityUid uid, TimeSpan duration)
        {
            var stun = EnsureComp<StunnedComponent>(uid);
            if (_timing.CurTime + duration > stun.Until)
                stun.Until = _timing.CurTime + duration;
            return true;
        }

        /// <summary>Knocks the entity down for the time, unless something refuses; refresh adds to a knockdown already running.</summary>
        public bool TryKnockdown(EntityUid uid, TimeSpan time, bool refresh, bool autoStand, bool drop, bool force)
            => TryKnockdown(uid, time, refresh, autoStand, drop);

        /// <summary>Gets up now.</summary>
        public bool TryStanding(EntityUid uid) => RemComp<KnockedDownComponent>(uid);

        /// <summary>Lies down to crawl, with no time limit, until it stands.</summary>
        public bool TryCrawling(EntityUid uid, bool refresh, bool autoStand, bool drop, bool force)
        {
            var down = EnsureComp<KnockedDownComponent>(uid);
            down.Until = TimeSpan.MaxValue;
            down.AutoStand = autoStand;
            return true;
        }

        public void SetAutoStand(EntityUid uid, bool autoStand)
        {
            if (TryComp<KnockedDownComponent>(uid, out var down))
                down.AutoStand = autoStand;
        }

        public bool TryKnockdown(EntityUid uid, TimeSpan time, bool refresh = true, bool autoStand = true, bool drop = true)
        {
            var attempt = new KnockDownAttemptEvent(time);
            RaiseLocalEvent(uid, ref attempt);
            if (attempt.Cancelled)
                return false;
            var down = EnsureComp<KnockedDownComponent>(uid);
            var from = refresh && down.Until > _timing.CurTime ? down.Until : _timing.CurTime;
            down.Until = from + time;
            down.AutoStand = autoStand;
            return true;
        }
    }
}

namespace Content.Shared.Standing
{
    public sealed class StandingStateSystem : EntitySystem
    {
        public bool IsDown(EntityUid uid) => HasComp<KnockedDownComponent>(uid);
    }

    /// <summary>Raised on a mob that falls and lets go of what it holds.</summary>
    [ByRefEvent]
    public record struct DropHandItemsEvent;
}

namespace Content.Shared.Gravity
{
    /// <summary>Gravity of a map or grid; what stands there is not weightless while it is on.</summary>
    [RegisterComponent]
    public sealed partial class GravityComponent : Component
    {
        [DataField]
        public bool Enabled = true;

        /// <summary>Always on, without a generator.</summary>
        [DataField]
        public bool Inherent;
    }

    public class SharedGravitySystem : EntitySystem
    {
        public bool IsWeightless(EntityUid uid)
        {
            var xform = Transform(uid);
            return !(TryComp(xform.GridUid, out GravityComponent? gridGravity) && gridGravity.Enabled ||
                     TryComp(xform.MapUid, out GravityComponent? mapGravity) && mapGravity.Enabled);
        }
    }
}

namespace Content.Shared.Buckle.Components
{
    [RegisterComponent]
    public sealed partial class BuckleComponent : Component
    {
        [ViewVariables]
        public bool Buckled;

        /// <summary>The strap it is buckled to.</summary>
        public EntityUid? BuckledTo;
    }

    [RegisterComponent]
    public sealed partial class StrapComponent : Component
    {
        public HashSet<EntityUid> BuckledEntities = new();
    }
}

namespace Content.Shared.Ensnaring.Components
{
    [RegisterComponent]
    public sealed partial class EnsnareableComponent : Component
    {
        [ViewVariables]
        public bool IsEnsnared;
    }

    /// <summary>Raised on an entity when it becomes ensnared or free.</summary>
    public sealed class EnsnaredChangedEvent(bool isEnsnared) : EntityEventArgs
    {
        public readonly bool IsEnsnared = isEnsnared;
    }
}

namespace Content.Shared.Slippery
{
    [RegisterComponent]
    public sealed partial class SlipperyComponent : Component;

    /// <summary>Raised on the slippery entity when Slipped slips on it.</summary>
    [ByRefEvent]
    public readonly record struct SlipEvent(EntityUid Slipped);

    [ByRefEvent]
    public record struct SlipAttemptEvent(EntityUid? SlipCausingEntity)
    {
        public bool NoSlip;
    }
}

namespace Content.Shared.Explosion
{
    /// <summary>Raised on an entity to scale the explosion damage it takes.</summary>
    [ByRefEvent]
    public record struct GetExplosionResistanceEvent(string ExplosionPrototype)
    {
        public float DamageCoefficient = 1f;
    }
}
