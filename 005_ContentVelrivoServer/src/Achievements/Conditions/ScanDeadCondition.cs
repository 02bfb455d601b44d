namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Reaching when the player successfully scans a mob that is dead.
/// </summary>
[DataDefinition]
public sealed partial class ScanDeadCondition : AchievementCondition;
