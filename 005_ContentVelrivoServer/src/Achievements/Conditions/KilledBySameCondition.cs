using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Awards once a player has killed <see cref="Kills"/> times with one source.
/// </summary>
public sealed partial class KilledBySameCondition : AchievementCondition, ISerializationGenerated<KilledBySameCondition>
{
    /// <summary>
    /// Used when the data omits it; zero or negative values are not rejected here.
    /// </summary>
    [DataField]
    public int Kills = 3;
}
