/*
 * Advances fish-caught achievement progress by one each time an entity with an ActorComponent
 * raises a FishCaughtEvent; the condition carries no settings, so every catch counts the same.
 */
using Content.Velrivo.Server.Achievements;
using Content.Velrivo.Shared.Fishing.Events;
using Content.Shared.Database;
using Robust.Shared.GameObjects;
using Robust.Shared.Player;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class FishCaughtCondition : AchievementCondition
{
    // every fish already is +1 progress, no need for extra properties
}

public sealed class FishCaughtConditionSystem : AchievementConditionSystem<FishCaughtCondition>
{
    public override void Initialize()
    {
        base.Initialize();
        // Subscribing on ActorComponent means entities without one never get progress.
        SubscribeLocalEvent<ActorComponent, FishCaughtEvent>(OnFishCaught);
    }

    private void OnFishCaught(Entity<ActorComponent> ent, ref FishCaughtEvent args)
    {
        ProgressAll(ent, 1);
    }
}
