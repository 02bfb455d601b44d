/*
 * Credits the actor entity on which a finished strip do-after is raised, running after
 * SharedStrippableSystem's own handler.
 */
using Content.Shared.Strip;
using Content.Shared.Strip.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.Player;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class PickpocketConditionSystem : AchievementConditionSystem<PickpocketCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<ActorComponent, StrippableDoAfterEvent>(OnStripped,
            after: [typeof(SharedStrippableSystem)]);
    }

    private void OnStripped(Entity<ActorComponent> ent, ref StrippableDoAfterEvent args)
    {
        // Only an uncancelled do-after with both InsertOrRemove and InventoryOrHand false counts.
        if (args.Cancelled || args.InsertOrRemove || args.InventoryOrHand)
            return;

        ProgressAll(ent, 1);
    }
}
