using Content.Shared.Roles;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.SlaughterDemon.Objectives;

/// <summary>
/// Objective condition for a slaughter demon that has to kill the wizard.
/// </summary>
[RegisterComponent]
public sealed partial class SlaughterKillTheWizardConditionComponent : Component
{
    /// <summary>
    /// Title of the objective.
    /// </summary>
    [DataField]
    public string Title;

    /// <summary>
    /// Description of the objective.
    /// </summary>
    [DataField]
    public string Description = null;

}
