/*
 * Awards progress when a brain is inserted into a container whose owner has an MMI component.
 */
using Content.Shared.Body.Components;
using Content.Shared.Silicons.Borgs.Components;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class BrainInMmiConditionSystem : AchievementConditionSystem<BrainInMmiCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<BrainComponent, EntGotInsertedIntoContainerMessage>(OnInserted);
    }

    private void OnInserted(Entity<BrainComponent> ent, ref EntGotInsertedIntoContainerMessage args)
    {
        if (!HasComp<MMIComponent>(args.Container.Owner))
            return;

        // A brain that resolves to a player session takes the credit itself; otherwise the MMI
        // holding it is credited, so progress still lands somewhere.
        if (Achievements.TryGetSession(ent, out _))
        {
            ProgressAll(ent, 1);
            return;
        }

        ProgressAll(args.Container.Owner, 1);
    }
}
