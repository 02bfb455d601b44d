using Content.Shared.Database;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Wraith.SaltLines;

/// <summary>
/// A component that holds the salt line prototype the owner places
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class SaltLinePlacerComponent : Component
{
    /// <summary>
    /// Entity prototype placed as the salt line; an override in data must name an existing
    /// prototype id.
    /// </summary>
    [DataField]
    public EntProtoId SaltLine = "SaltLine";
}
