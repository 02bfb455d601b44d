using Content.Velrivo.Shared.Achievements;
using Robust.Shared.Prototypes;
using Robust.Shared.Utility;

namespace Content.Velrivo.Server.Achievements;

/// <summary>
/// An achievement: it unlocks when its condition's progress reaches the condition's count.
/// </summary>
[Prototype]
public sealed class AchievementPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;

    [DataField(required: true)]
    public AchievementCondition Condition = default!;

    [DataField(required: true)]
    public ProtoId<AchievementCategoryPrototype> Category;

    /// <summary>Name, description and icon are not sent until it unlocks.</summary>
    [DataField]
    public bool Hidden;

    [DataField]
    public LocId Name;

    [DataField]
    public LocId Description;

    [DataField]
    public SpriteSpecifier? Icon;
}
