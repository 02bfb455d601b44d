using Content.Shared.Roles;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.SlaughterDemon.Objectives;

/// <summary>
/// Objective condition for a slaughter demon that has to kill everyone.
/// </summary>
[RegisterComponent]
public sealed partial class SlaughterKillEveryoneConditionComponent : Component
{
    /// <summary>
    /// Title of the objective.
    /// </summary>
    [DataField]
    public string Title;

    /// <summary>
    /// How many the demon has devoured.
    /// </summary>
    [DataField]
    public int Devoured;

    /// <summary>
    /// Description of the objective.
    /// </summary>
    [DataField]
    public string Description = null;
}
