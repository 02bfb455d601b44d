using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Utility;

namespace Content.Velrivo.Shared.Achievements;

/// <summary>
/// One achievement as a player sees it: name, description and icon are null while it is hidden.
/// </summary>
[Serializable, NetSerializable]
public sealed class AchievementData(
    string id,
    string? name,
    string? description,
    SpriteSpecifier? icon,
    ProtoId<AchievementCategoryPrototype> category,
    int progress,
    int max,
    DateTime? unlockedAt,
    float rarity)
{
    public readonly string Id = id;
    public readonly string? Name = name;
    public readonly string? Description = description;
    public readonly SpriteSpecifier? Icon = icon;
    public readonly ProtoId<AchievementCategoryPrototype> Category = category;
    public readonly int Progress = progress;
    public readonly int Max = max;
    public readonly DateTime? UnlockedAt = unlockedAt;
    /// <summary>The fraction of players who have it, 0 to 1.</summary>
    public readonly float Rarity = rarity;
}

/// <summary>
/// The client asks for its achievements; the answer is an <see cref="AchievementsStateEvent"/>.
/// </summary>
[Serializable, NetSerializable]
public sealed class RequestAchievementsEvent : EntityEventArgs;

/// <summary>
/// Every achievement, with the player's progress.
/// </summary>
[Serializable, NetSerializable]
public sealed class AchievementsStateEvent(List<AchievementData> achievements) : EntityEventArgs
{
    public readonly List<AchievementData> Achievements = achievements;
}

/// <summary>
/// Sent to a player when one of their achievements unlocks.
/// </summary>
[Serializable, NetSerializable]
public sealed class AchievementUnlockedEvent(AchievementData achievement) : EntityEventArgs
{
    public readonly AchievementData Achievement = achievement;
}
