/*
 * Achievement condition read from data, holding optional entity conditions and a list of mob
 * states whose default contains only the dead state.
 */
using System.Collections.Generic;
using Content.Shared.EntityConditions;
using Content.Shared.Mobs;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class CausedMobStateCondition : AchievementCondition, ISerializationGenerated<CausedMobStateCondition>
{
    /// <summary>
    /// No initializer, so leaving this out of the data leaves it null rather than an empty array.
    /// </summary>
    [DataField]
    public EntityCondition[]? TargetRequirements;

    /// <summary>
    /// States that count. Defaults to <see cref="MobState.Dead"/> only.
    /// </summary>
    [DataField]
    public List<MobState> MobStates = new(){MobState.Dead};
}
