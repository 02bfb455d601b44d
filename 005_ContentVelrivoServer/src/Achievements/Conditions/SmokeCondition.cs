using System.Collections.Generic;
using Content.Velrivo.Shared.Achievements;
using Content.Server.Nutrition.EntitySystems;
using Content.Shared.GameTicking;
using Content.Shared.Inventory;
using Content.Shared.Nutrition.Components;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Achievement condition that increments progress each time a mask with a <see cref="SmokableComponent"/>
/// burns out.
/// </summary>
public sealed partial class SmokeCondition : AchievementCondition;

/// <summary>
/// Achievement system that increments progress each time a mask with a <see cref="SmokableComponent"/>
/// burns out.
/// This can only happen once per round per smokable so that players don't abuse the system by putting cigarettes
/// in and out constantly.
/// </summary>
public sealed class SmokeConditionSystem : AchievementConditionSystem<SmokeCondition>
{
    [Dependency] private readonly SharedContainerSystem _container = default!;
    [Dependency] private readonly InventorySystem _inventory = default!;

    /// <summary>
    /// Smokables that already granted progress this round. Cleared on round restart, so each one
    /// counts at most once per round.
    /// </summary>
    private readonly HashSet<EntityUid> _finished = new();

    public override void Initialize()
    {
        base.Initialize();

        // Ordered after SmokingSystem so its own handling of the empty solution runs first.
        SubscribeLocalEvent<SmokableComponent, SmokableSolutionEmptyEvent>(OnSolutionEmpty,
            after: [typeof(SmokingSystem)]);
        SubscribeLocalEvent<RoundRestartCleanupEvent>(OnRoundRestart);
    }

    private void OnSolutionEmpty(Entity<SmokableComponent> ent, ref SmokableSolutionEmptyEvent args)
    {
        if (!_container.TryGetContainingContainer(ent.Owner, out var container))
            return;

        // Counts only when the container owner wears this exact smokable in its mask slot.
        // Smokables held or carried elsewhere are skipped.
        if (!_inventory.TryGetSlotEntity(container.Owner, "mask", out var mask) || mask != ent.Owner)
            return; // not in a mask slot

        // prevent player from taking the cigarette out and then shoving it back in to get free achievement progress
        if (!_finished.Add(ent.Owner))
            return;

        // Progress goes to the wearer, not the smokable.
        ProgressAll(container.Owner, 1);
    }

    private void OnRoundRestart(RoundRestartCleanupEvent args)
    {
        _finished.Clear();
    }
}
