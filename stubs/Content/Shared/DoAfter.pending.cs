// Stand-in for the base game's do-afters: Content.Shared.DoAfter. A do-after raises its event on its target once its delay has passed.
using Robust.Shared.Serialization;
using Robust.Shared.Timing;

namespace Content.Shared.DoAfter;

[ImplicitDataDefinitionForInheritors, Serializable]
public abstract partial class DoAfterEvent : HandledEntityEventArgs
{
    public DoAfterArgs Args = default!;
    public bool Cancelled;
    public EntityUid User => Args.User;
    public EntityUid? Target => Args.Target;
    public EntityUid? Used => Args.Used;

    public abstract DoAfterEvent Clone();
}

[Serializable]
public abstract partial class SimpleDoAfterEvent : DoAfterEvent
{
    public override DoAfterEvent Clone() => this;
}

public sealed class DoAfterArgs(IEntityManager entManager, EntityUid user, TimeSpan delay, DoAfterEvent @event, EntityUid? eventTarget, EntityUid? target = null, EntityUid? used = null)
{
    public EntityUid User = user;
    public TimeSpan Delay = delay;
    public DoAfterEvent Event = @event;
    public EntityUid? EventTarget = eventTarget;
    public EntityUid? Target = target;
    public EntityUid? Used = used;
    public bool BreakOnMove;
    public bool BreakOnDamage;
    public bool NeedHand;
}

public class SharedDoAfterSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;

    private readonly List<(TimeSpan End, DoAfterArgs Args)> _active = new();

    public bool TryStartDoAfter(DoAfterArgs args)
    {
        _active.Add((_timing.CurTime + args.Delay, args));
        return true;
    }

    public override void Update(float frameTime)
    {
        var now = _timing.CurTime;
        foreach (var entry in _active.Where(a => a.End <= now).ToList())
        {
            _active.Remove(entry);
            var ev = entry.Args.Event.Clone();
            ev.Args = entry.Args;
            if (entry.Args.EventTarget is { } target)
                RaiseLocalEvent(target, (object) ev);
        }
    }
}
