namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class BlobDefeatedCondition : AchievementCondition;
