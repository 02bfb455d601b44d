using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class AbductedAgainCondition : AchievementCondition;
