using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Reaching when round ends (evac/blob/nuke/cult).
/// Optionally set max round duration for condition.
/// </summary>
[DataDefinition]
public sealed partial class RoundEndCondition : AchievementCondition
{
    /// <summary>
    /// If round duration is longer than this - it won't count
    /// </summary>
    [DataField]
    public TimeSpan? MaxRoundDuration;
}
