/*
 * Holds the entity prototypes a destroy condition matches; the list must be given in the
 * condition's data.
 */
using System.Collections.Generic;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class DestroyCondition : AchievementCondition
{
    [DataField(required: true)]
    public List<EntProtoId> Prototypes = new();
}
