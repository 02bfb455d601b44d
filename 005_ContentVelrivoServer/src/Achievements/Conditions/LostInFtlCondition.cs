/*
 * Achievement condition data whose only setting is an optional check count.
 */
using Content.Velrivo.Server.Achievements;
using Content.Server.Shuttles.Components;
using Content.Shared.Shuttles.Components;
using Robust.Server.Containers;
using Robust.Server.Physics;
using Robust.Shared.Map.Components;
using Robust.Shared.Physics.Components;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class LostInFtlCondition : AchievementCondition
{
    /// <summary>
    /// When the data leaves this out, the initializer's value of 3 stays in place.
    /// </summary>
    [DataField(required: false)]
    public int Checks = 3;
}
