using System.Diagnostics.CodeAnalysis;
using Content.Velrivo.Shared.Achievements;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Achievement condition that triggers after an artifact's boom, if it occurred early enough in the round.
/// </summary>
public sealed partial class ArtifactExplosionCondition : AchievementCondition
{
    /// <summary>
    /// The within-round timespan after which the achievement cannot be triggered.
    /// </summary>
    [DataField]
    public TimeSpan Within = TimeSpan.FromMinutes(7);
}
