using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

[DataDefinition]
public sealed partial class ReturnToSenderCondition : AchievementCondition;
