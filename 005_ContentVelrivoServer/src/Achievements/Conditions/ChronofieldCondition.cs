/*
 * Achievement condition carrying one data-field Radius, defaulting to 3.
 */
namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class ChronofieldCondition : AchievementCondition
{
    [DataField]
    public float Radius = 3f;
}
