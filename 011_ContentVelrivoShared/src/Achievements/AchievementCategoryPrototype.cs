using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.Achievements;

/// <summary>
/// A group of achievements; each achievement names its category, and unlocks can be counted per category.
/// </summary>
[Prototype]
public sealed class AchievementCategoryPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;

    [DataField]
    public LocId Name;
}
