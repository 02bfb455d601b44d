using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Disease.Components;

/// <summary>
/// Component that indicates whether a disease's amount is high enough for it to display an icon
/// </summary>
[RegisterComponent]
[NetworkedComponent]
[AutoGenerateComponentState(true)]
public sealed partial class ShowDiseaseIconsComponent : Component
{
    /// <summary>
    /// The disease amount required for it considered "Medium" in the scanner
    /// </summary>
    [DataField, AutoNetworkedField]
    public float? MediumThreshold = 12;

    /// <summary>
    /// The disease amount required for it considered "Low" in the scanner
    /// </summary>
    [DataField, AutoNetworkedField]
    public float? LowThreshold;

    /// <summary>
    /// The disease amount required for it considered "High" in the scanner
    /// </summary>
    [DataField, AutoNetworkedField]
    public float? HighThreshold;
}
