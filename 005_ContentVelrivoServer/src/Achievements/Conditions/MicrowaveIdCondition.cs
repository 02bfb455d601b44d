using JetBrains.Annotations;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Microwave microwave with your own id
/// </summary>
[PublicAPI]
public sealed partial class MicrowaveIdCondition : AchievementCondition;
