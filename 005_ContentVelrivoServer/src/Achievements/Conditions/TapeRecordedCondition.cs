using Content.Velrivo.Shared.TapeRecorder;
using Robust.Shared.Player;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Fires when an entity records a tape recorder message.
/// </summary>
public sealed partial class TapeRecordedCondition : AchievementCondition;

/// <summary>
/// System that handles firing <see cref="TapeRecordedCondition"/>s.
/// </summary>
public sealed class TapeRecordedConditionSystem : AchievementConditionSystem<TapeRecordedCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        // Subscribed on ActorComponent so only player-controlled entities advance; recordings by
        // other entities are ignored.
        SubscribeLocalEvent<ActorComponent, TapeRecordedEvent>(OnRecorded);
    }

    private void OnRecorded(Entity<ActorComponent> ent, ref TapeRecordedEvent args)
    {
        // Each recorded message adds exactly one step of progress.
        ProgressAll(ent, 1);
    }
}
