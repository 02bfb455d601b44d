namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Reaching when the player survives SurviveDelay seconds
/// after colliding with an ImmovableRod.
/// Dead players who collided are not counted.
/// </summary>
[DataDefinition]
public sealed partial class RodSurvivedCondition : AchievementCondition;
