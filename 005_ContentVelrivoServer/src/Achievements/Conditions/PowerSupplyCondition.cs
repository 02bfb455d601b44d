/*
 * Condition data holding the required total power supply of a grid, in watts.
 */
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class PowerSupplyCondition : AchievementCondition
{
    [DataField(required: true)]
    public float Watts;
}
