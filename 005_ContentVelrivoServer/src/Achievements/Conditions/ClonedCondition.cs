using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Triggers when the player is cloned. Progressed in <see cref="ClonedConditionSystem"/>.
/// </summary>
public sealed class ClonedCondition : AchievementCondition;
