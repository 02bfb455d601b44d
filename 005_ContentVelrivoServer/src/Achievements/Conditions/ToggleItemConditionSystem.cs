/*
 * Listens for item toggle events and, when an item is switched on by a user, adds progress for
 * that user to every toggle achievement whose whitelist the item passes. One toggle can advance
 * several achievements at once.
 */
using Content.Velrivo.Server.Achievements.Conditions;
using Content.Shared.Item.ItemToggle.Components;
using Content.Shared.Whitelist;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Progresses <see cref="ToggleItemCondition"/> achievements when a whitelist matching item is toggled on.
/// </summary>
public sealed class ToggleItemConditionSystem : AchievementConditionSystem<ToggleItemCondition>
{
    [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<ItemToggleComponent, ItemToggledEvent>(OnToggled);
    }

    private void OnToggled(Entity<ItemToggleComponent> ent, ref ItemToggledEvent args)
    {
        // Switching an item off never counts; only activation progresses achievements.
        if (!args.Activated)
            return;

        // A toggle with no user has nobody to credit, so it is skipped.
        if (args.User is not { } user)
            return;

        foreach (var (achievement, condition) in Entries)
        {
            // Each condition is checked on its own, so every matching whitelist gets progress from
            // the same toggle.
            if (_whitelist.IsWhitelistPass(condition.Whitelist, ent))
            {
                Achievements.AddProgress(user, achievement);
            }
        }
    }
}
