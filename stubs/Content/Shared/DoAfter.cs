// Stand-in for the base game's do-afters: Content.Shared.DoAfter. A do-after waits its delay, ticked by Update, then raises its event.
using Robust.Shared.Map;
using Robust.Shared.Serialization;
using Robust.Shared.Timing;

namespace Content.Shared.DoAfter;

[Serializable, NetSerializable]
public readonly record struct DoAfterId(EntityUid Uid, ushort Index);

public sealed class DoAfterArgs(IEntityManager entManager, EntityUid user, TimeSpan delay, DoAfterEvent @event,
    EntityUid? eventTarget, EntityUid? target = null, EntityUid? used = null)
{
    public EntityUid User = user;
    public TimeSpan Delay = delay;
    public DoAfterEvent Event = @event;
    public EntityUid? EventTarget = eventTarget;
    public EntityUid? Target = target;
    public EntityUid? Used = used;

    /// <summary>Refuses to start while the user runs the same kind of do-after on the same target.</summary>
    public bool BlockDuplicate;

    /// <summary>Cancels when the user moves.</summary>
    public bool BreakOnMove;

    public bool BreakOnDamage;
    public bool NeedHand;
    public bool MultiplyDelay = true;
    public float? DistanceThreshold;
}

public sealed class DoAfter(DoAfterId id, DoAfterArgs args, TimeSpan startTime, EntityCoordinates userPosition)
{
    public readonly DoAfterId Id = id;
    public readonly DoAfterArgs Args = args;
    public readonly TimeSpan StartTime = startTime;
    public readonly EntityCoordinates UserPosition = userPosition;
    public bool Cancelled;
    public bool Completed;
}

[ImplicitDataDefinitionForInheritors, Serializable]
public abstract partial class DoAfterEvent : HandledEntityEventArgs
{
    public virtual DoAfterEvent Clone() => this;

    public DoAfter DoAfter = default!;
    public bool Cancelled => DoAfter.Cancelled;
    public EntityUid User => DoAfter.Args.User;
    public EntityUid? Target => DoAfter.Args.Target;
    public EntityUid? Used => DoAfter.Args.Used;
}

[Serializable]
public abstract partial class SimpleDoAfterEvent : DoAfterEvent;

public enum DoAfterStatus : byte
{
    Invalid,
    Running,
    Cancelled,
    Finished,
}

/// <summary>Someone with a do-after under way.</summary>
[RegisterComponent]
public sealed partial class ActiveDoAfterComponent : Component;

[RegisterComponent]
public sealed partial class DoAfterComponent : Component
{
    [ViewVariables]
    public readonly Dictionary<ushort, DoAfter> DoAfters = new();

    [ViewVariables]
    public ushort NextId;
}

public class SharedDoAfterSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;

    public bool TryStartDoAfter(DoAfterArgs args) => TryStartDoAfter(args, out _);

    public bool TryStartDoAfter(DoAfterArgs args, out DoAfterId? id)
    {
        id = null;
        if (!Exists(args.User))
            return false;
        var comp = EnsureComp<DoAfterComponent>(args.User);
        if (args.BlockDuplicate && comp.DoAfters.Values.Any(d =>
                d.Args.Event.GetType() == args.Event.GetType() && d.Args.Target == args.Target))
            return false;

        var doAfterId = new DoAfterId(args.User, comp.NextId++);
        comp.DoAfters[doAfterId.Index] = new DoAfter(doAfterId, args, _timing.CurTime, Transform(args.User).Coordinates);
        EnsureComp<ActiveDoAfterComponent>(args.User);
        id = doAfterId;
        return true;
    }

    /// <summary>Running while under way; a finished or cancelled one is gone.</summary>
    public DoAfterStatus GetStatus(DoAfterId? id, DoAfterComponent? comp = null)
    {
        if (id is not { } doAfterId || !Resolve(doAfterId.Uid, ref comp, false) || !comp.DoAfters.TryGetValue(doAfterId.Index, out var doAfter))
            return DoAfterStatus.Invalid;
        return doAfter.Cancelled ? DoAfterStatus.Cancelled : doAfter.Completed ? DoAfterStatus.Finished : DoAfterStatus.Running;
    }

    /// <summary>Cancels it; its event is raised as cancelled on the next update.</summary>
    public void Cancel(DoAfterId? id, DoAfterComponent? comp = null)
    {
        if (id is { } doAfterId && Resolve(doAfterId.Uid, ref comp, false) && comp.DoAfters.TryGetValue(doAfterId.Index, out var doAfter))
            doAfter.Cancelled = true;
    }

    /// <summary>
    /// BreakOnDamage, NeedHand and DistanceThreshold are never checked here. The real system
    /// cancels a do-after on each of them.
    /// </summary>
    public override void Update(float frameTime)
    {
        base.Update(frameTime);
        var query = EntityQueryEnumerator<DoAfterComponent>();
        while (query.MoveNext(out var uid, out var comp))
        {
            foreach (var doAfter in comp.DoAfters.Values.ToList())
            {
                // Any change of coordinates counts as moving. The real system allows a small
                // movement threshold before it cancels.
                if (doAfter.Args.BreakOnMove && Transform(uid).Coordinates != doAfter.UserPosition)
                    doAfter.Cancelled = true;
                else if (!doAfter.Cancelled && _timing.CurTime < doAfter.StartTime + doAfter.Args.Delay)
                    continue;

                doAfter.Completed = !doAfter.Cancelled;

                comp.DoAfters.Remove(doAfter.Id.Index);
                var ev = doAfter.Args.Event;
                ev.DoAfter = doAfter;
                if (doAfter.Args.EventTarget is { } target)
                    RaiseLocalEvent(target, (object) ev);
            }

            if (comp.DoAfters.Count == 0)
                RemComp<ActiveDoAfterComponent>(uid);
        }
    }
}
