/*
 * Holds the single setting of a mob-state achievement condition: the MobState a mob must reach,
 * read from data through its DataField. MobStateEnteredConditionSystem compares it with the mob's
 * current state.
 */
using System.Diagnostics.CodeAnalysis;
using Content.Server.Hands.Systems;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Components;
using Content.Shared.Standing;
using JetBrains.Annotations;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Serialization.Markdown.Value;
using Robust.Shared.Serialization.TypeSerializers.Interfaces;
using System.Numerics;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class MobStateEnteredCondition : AchievementCondition
{
    /// <summary>
    /// Defaults to Dead when data omits it. The system only credits Critical or Dead, so any other
    /// value never matches.
    /// </summary>
    [DataField]
    public MobState MobState = MobState.Dead;
}
