/*
 * Each time a CloningEvent is raised on an entity that has a MindContainerComponent, that entity
 * is passed to ProgressAll with one point of cloning progress.
 */
using Content.Shared.Cloning.Events;
using Content.Shared.Mind.Components;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class ClonedConditionSystem : AchievementConditionSystem<ClonedCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<MindContainerComponent, CloningEvent>(OnCloned);
    }

    private void OnCloned(Entity<MindContainerComponent> ent, ref CloningEvent args)
    {
        ProgressAll(ent, 1);
    }
}
