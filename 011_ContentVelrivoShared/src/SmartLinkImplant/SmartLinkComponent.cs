using Robust.Shared.Analyzers;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.SmartLinkImplant;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class SmartLinkComponent : Component
{
    /// <summary>
    /// Defaults to 0.5 unless a prototype's data overrides it.
    /// </summary>
    [DataField, AutoNetworkedField]
    public float SpeedMultiplier = 0.5f;
}
