using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.Virology;

/// <summary>
/// Attached to swabs and agar dishes after they have been swabbed
/// Holds the disease entity that was swabbed
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class DiseaseSwabComponent : Component
{
    /// <summary>
    /// Sent to clients in the generated state once dirtied; null means no disease entity held.
    /// </summary>
    [AutoNetworkedField, ViewVariables]
    public EntityUid? DiseaseUid;
}
