/*
 * Achievement condition data holding a single required distance, which must be supplied when the
 * condition is loaded.
 */
using Content.Velrivo.Server.Achievements;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class DistanceFromStationCondition : AchievementCondition
{
    [DataField(required: true)]
    public float Distance;
}
