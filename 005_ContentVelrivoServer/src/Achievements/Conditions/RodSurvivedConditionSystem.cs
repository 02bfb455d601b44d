/*
 * Records a deadline five seconds after a living mob starts colliding with an entity that has
 * ImmovableRodComponent, and Update later calls ProgressAll for each mob whose deadline has passed
 * and that is still present and not dead. The collision handler and Update share the _pending map
 * of entity to deadline.
 */
using Content.Server.ImmovableRod;
using Content.Shared.Mobs.Components;
using Content.Shared.Mobs.Systems;
using Robust.Shared.Physics.Events;
using Robust.Shared.Timing;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <inheritdoc/>
public sealed partial class RodSurvivedConditionSystem : AchievementConditionSystem<RodSurvivedCondition>
{
    [Dependency] private IGameTiming _timing = default!;
    [Dependency] private MobStateSystem _mobState = default!;

    private static readonly TimeSpan SurviveDelay = TimeSpan.FromSeconds(5);
    private readonly Dictionary<EntityUid, TimeSpan> _pending = new();
    /// <summary>
    /// Expired entities are collected here and removed after the loop, because removing from
    /// _pending while enumerating it would throw.
    /// </summary>
    private readonly List<EntityUid> _toRemove = [];

    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<MobStateComponent, StartCollideEvent>(OnCollide);
    }

    private void OnCollide(Entity<MobStateComponent> ent, ref StartCollideEvent args)
    {
        // With no registered entries there is nothing to progress, so no deadline is recorded.
        if (Entries.Count == 0)
            return;

        if (!HasComp<ImmovableRodComponent>(args.OtherEntity))
            return;

        if (_mobState.IsDead(ent, ent.Comp))
            return;

        // TryAdd keeps the first deadline, so further hits before it expires do not push it back.
        _pending.TryAdd(ent, _timing.CurTime + SurviveDelay);
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        if (_pending.Count == 0)
            return;

        var now = _timing.CurTime;

        foreach (var (uid, time) in _pending)
        {
            if (time > now)
                continue;

            _toRemove.Add(uid);

            // The entry was already queued for removal above, so a mob that died or was deleted is
            // dropped without progress.
            if (TerminatingOrDeleted(uid) || _mobState.IsDead(uid))
                continue;

            ProgressAll(uid, 1);
        }

        foreach (var uid in _toRemove)
        {
            _pending.Remove(uid);
        }

        _toRemove.Clear();
    }
}
