using System;
using Content.Velrivo.Shared.Achievements;
using Content.Shared.GameTicking;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Achievement condition that increments progress when someone is spawned on the station.
/// The month and day are both optional.
/// </summary>
public sealed partial class SpawnCondition : AchievementCondition
{
    [DataField]
    public int? Month;

    [DataField]
    public int? Day;
}

/// <summary>
/// Achievement system that increments progress when someone is spawned into the station and the current date
/// matches the provided month and day, if any.
/// </summary>
public sealed class SpawnConditionSystem : AchievementConditionSystem<SpawnCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<PlayerSpawnCompleteEvent>(OnPlayerSpawnComplete);
    }

    private void OnPlayerSpawnComplete(PlayerSpawnCompleteEvent ev)
    {
        // Read once, so every entry compares against the same UTC date rather than server local
        // time.
        var date = DateTime.UtcNow;
        foreach (var (achievement, condition) in Entries)
        {
            // A null month or day matches any value. For example, Month 12 with no Day counts
            // every spawn in December.
            if (condition.Month is {} month && month != date.Month)
                continue;

            if (condition.Day is {} day && day != date.Day)
                continue;

            Achievements.AddProgress(ev.Mob, achievement, 1);
        }
    }
}
