using Content.Velrivo.Common.Kitchen;
using Content.Velrivo.Server.Achievements;
using Content.Shared.Database;
using Robust.Shared.GameObjects;
using Robust.Shared.Player;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class FoodCookedCondition : AchievementCondition
{
    // the cooked item count is given by the event, no need for extra properties
}

public sealed class FoodCookedConditionSystem : AchievementConditionSystem<FoodCookedCondition>
{
    public override void Initialize()
    {
        base.Initialize();
        // Only entities with an ActorComponent receive cooking progress.
        SubscribeLocalEvent<ActorComponent, FoodCookedEvent>(OnCooked);
    }

    private void OnCooked(Entity<ActorComponent> ent, ref FoodCookedEvent args)
    {
        // Progress grows by the event's item count, so cooking 4 items at once adds 4 to every
        // cooking condition.
        ProgressAll(ent, args.Count);
    }
}
