/*
 * Credits progress when a mob in the Critical or Dead state drops its hand items, counting each
 * entry whose condition names that state. A per-entity record of the last credited state stops
 * repeat drop events from counting twice, and any mob state change clears that record.
 */
using Content.Server.Hands.Systems;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Components;
using Content.Shared.Standing;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class MobStateEnteredConditionSystem : AchievementConditionSystem<MobStateEnteredCondition>
{
    /// <summary>
    /// Last state credited per mob; an entry is removed on that mob's next state change.
    /// </summary>
    private readonly Dictionary<EntityUid, MobState> _handled = new();

    public override void Initialize()
    {
        base.Initialize();
        // Runs after HandsSystem's own handler for this event.
        SubscribeLocalEvent<MobStateComponent, DropHandItemsEvent>(OnDropHandItems, after: [typeof(HandsSystem)]);
        SubscribeLocalEvent<MobStateChangedEvent>(OnMobStateChanged);
    }

    private void OnDropHandItems(Entity<MobStateComponent> ent, ref DropHandItemsEvent args)
    {
        var state = ent.Comp.CurrentState;
        // For example, a second drop while still Dead returns here, but Dead followed by Critical
        // credits again.
        if (state is not (MobState.Critical or MobState.Dead)
            || (_handled.TryGetValue(ent, out var handled) && handled == state))
        {
            return;
        }

        _handled[ent] = state;
        foreach (var (ach, condition) in Entries)
        {
            if (condition.MobState == state)
                Achievements.AddProgress(ent, ach);
        }
    }

    private void OnMobStateChanged(MobStateChangedEvent args)
        => _handled.Remove(args.Target);
}
