using Content.Shared.StatusIcon;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.CustomFactionIcons;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class CustomFactionIconsComponent : Component
{
    /// <summary>
    /// Starts empty; entries are prototype IDs, not loaded prototypes.
    /// </summary>
    [DataField(readOnly: false), AutoNetworkedField]
    public List<ProtoId<FactionIconPrototype>> FactionIcons = new();
}
