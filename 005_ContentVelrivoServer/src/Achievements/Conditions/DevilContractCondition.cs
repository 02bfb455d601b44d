namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Condition for signing a devil contract.
/// </summary>
public sealed partial class DevilContractCondition : AchievementCondition;
