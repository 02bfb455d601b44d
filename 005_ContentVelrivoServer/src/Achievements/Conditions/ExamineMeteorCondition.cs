namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Achievement for examining a meteor.
/// </summary>
public sealed partial class ExamineMeteorCondition : AchievementCondition
{
}
