/*
 * Abstract base for achievement condition data; every inheritor becomes a data definition
 * implicitly and carries optional entity requirements plus a count that defaults to one.
 */
using Content.Shared.EntityConditions;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Exceptions;
using Robust.Shared.Serialization.Markdown;

namespace Content.Velrivo.Server.Achievements;

[ImplicitDataDefinitionForInheritors]
public abstract partial class AchievementCondition
{
    /// <summary>
    /// When null, entity-based progress skips the requirement check; otherwise AchievementSystem
    /// adds progress only if TryConditions succeeds for the player entity.
    /// </summary>
    [DataField]
    public EntityCondition[]? Requirements;

    [DataField]
    public int Count = 1;
}
