/*
 * Holds data-only options for a hug achievement condition, loaded from prototypes; the class
 * itself has no logic.
 */
using Content.Shared.EntityConditions;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Performed hugs.
/// </summary>
[DataDefinition]
public sealed partial class HugCondition : AchievementCondition
{
    [DataField]
    public bool CreditTarget;

    [DataField]
    public bool SameName;

    [DataField]
    public EntityCondition[]? HuggerRequirements;
}
