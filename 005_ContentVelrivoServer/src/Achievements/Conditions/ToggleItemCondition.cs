using System.Diagnostics.CodeAnalysis;
using Content.Velrivo.Shared.Achievements;
using Content.Shared.Whitelist;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Achievement condition that triggers when a entity is ignited with a toggle item and equipped by another entity.
/// </summary>
public sealed partial class ToggleItemCondition : AchievementCondition
{
    /// <summary>
    /// The whitelist of items to award the achievement for.
    /// </summary>
    [DataField(required: true)]
    public EntityWhitelist Whitelist = new();
}
