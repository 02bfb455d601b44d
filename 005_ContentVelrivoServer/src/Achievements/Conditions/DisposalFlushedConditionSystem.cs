/*
 * Gives one point through ProgressAll when an entity with an ActorComponent, that is, one with an
 * attached player, is inserted into a container owned by a disposal holder.
 */
using Content.Server.Disposal.Unit;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.Player;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class DisposalFlushedConditionSystem : AchievementConditionSystem<DisposalFlushedCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<ActorComponent, EntGotInsertedIntoContainerMessage>(OnInserted);
    }

    private void OnInserted(Entity<ActorComponent> ent, ref EntGotInsertedIntoContainerMessage args)
    {
        if (HasComp<DisposalHolderComponent>(args.Container.Owner))
            ProgressAll(ent, 1);
    }
}
