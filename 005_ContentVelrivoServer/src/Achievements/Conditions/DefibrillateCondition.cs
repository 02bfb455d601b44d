using Content.Shared.EntityConditions;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Condition for defibrillating a player.
/// </summary>
public sealed partial class DefibrillateCondition : AchievementCondition
{
    /// <summary>
    /// If set, the condition will be triggered on an defibrillate attempt instead of automatically when a target is defibrillated.
    /// </summary>
    [DataField]
    public bool OnAttempt;

    /// <summary>
    /// Entity conditions that will be checked for the target to consider the progress.
    /// </summary>
    [DataField]
    public EntityCondition[]? TargetRequirements;

    /// <summary>
    /// Require the target to be resurrected.
    /// </summary>
    [DataField]
    public bool RequireRevive = true;
}
