/*
 * Achievement condition data with a twin flag and a minimum size that defaults to 2.
 */
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class BandCondition : AchievementCondition
{
    [DataField]
    public bool RequireTwin;

    [DataField]
    public int MinSize = 2;
}
