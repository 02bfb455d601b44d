using Robust.Shared.Serialization;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Stunned someone in harm mode.
/// </summary>
[DataDefinition]
public sealed partial class HarmBatonCondition : AchievementCondition;
