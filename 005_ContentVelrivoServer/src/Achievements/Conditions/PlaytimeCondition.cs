/*
 * Achievement condition measured in hours on a play-time tracker, using the overall tracker by
 * default.
 */
using Content.Shared.Players.PlayTimeTracking;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.Achievements.Conditions;

[DataDefinition]
public sealed partial class PlaytimeCondition : AchievementCondition
{
    [DataField]
    public ProtoId<PlayTimeTrackerPrototype> Tracker = "Overall";
}
