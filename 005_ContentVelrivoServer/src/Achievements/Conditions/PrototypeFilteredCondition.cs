using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// A condition that is raised only when a specific event is triggered on a specific prototype.
/// </summary>
[ImplicitDataDefinitionForInheritors]
public abstract partial class PrototypeFilteredCondition : AchievementCondition
{
    /// <summary>
    /// List of prototypes that have to be called to raise the condition.
    /// If set to null, will accept any prototype.
    /// </summary>
    [DataField]
    public List<EntProtoId>? Prototypes;
}

/// <summary>
/// A condition that is raised only during the butchering of a specific prototype.
/// </summary>
public sealed partial class ButcherCondition : PrototypeFilteredCondition;

/// <summary>
/// A condition that is raised only when the player eats a specific prototype.
/// </summary>
public sealed partial class EatenCondition : PrototypeFilteredCondition;
