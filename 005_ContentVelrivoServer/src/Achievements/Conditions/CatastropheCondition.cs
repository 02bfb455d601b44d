using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Triggers when a catastrophic event on the player's grid occurs. Progressed in <see cref="CatastropheConditionSystem"/>.
/// </summary>
public sealed class CatastropheCondition : AchievementCondition;
