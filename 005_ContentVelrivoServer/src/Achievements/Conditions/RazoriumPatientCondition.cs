/*
 * An empty condition type that carries no data fields of its own.
 */
namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class RazoriumPatientCondition : AchievementCondition
{
}
