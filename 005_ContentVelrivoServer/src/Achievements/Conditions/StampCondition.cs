/*
 * Turns each PaperStampedEvent raised on an entity with ActorComponent into one unit of progress,
 * passed to ProgressAll for the stamp condition.
 */
using Content.Velrivo.Common.Paper;
using Robust.Shared.Player;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class StampCondition : AchievementCondition;

public sealed class StampConditionSystem : AchievementConditionSystem<StampCondition>
{
    public override void Initialize()
    {
        base.Initialize();
        // Entities without ActorComponent never reach OnStamped, so their stamps add no progress.
        SubscribeLocalEvent<ActorComponent, PaperStampedEvent>(OnStamped);
    }

    private void OnStamped(Entity<ActorComponent> ent, ref PaperStampedEvent args)
    {
        ProgressAll(ent, 1);
    }
}
