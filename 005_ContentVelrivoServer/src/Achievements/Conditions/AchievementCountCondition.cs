/*
 * Achievement condition that adds an optional achievement category to the inherited requirements
 * and count.
 */
using Content.Shared.EntityConditions;
using Content.Velrivo.Shared.Achievements;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Exceptions;
using Robust.Shared.Serialization.Markdown;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class AchievementCountCondition : AchievementCondition
{
    /// <summary>
    /// Nullable like the category argument that AchievementSystem.CountUnlocked accepts; it stays
    /// null unless the prototype sets it.
    /// </summary>
    [DataField]
    public ProtoId<AchievementCategoryPrototype>? Category;
}
