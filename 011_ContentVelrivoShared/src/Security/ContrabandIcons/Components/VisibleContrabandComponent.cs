using Content.Shared._Velrivo.Security.ContrabandIcons.Prototypes;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.Security.ContrabandIcons.Components;

/// <summary>
/// This makes entity visible in the contraband scanner requiring one.
/// This does NOT handle visibility to general crew by itself.
/// You are also expected to add whichever icon prototype you want to set status icons for (e.g. contraband)
/// </summary>
// ReSharper disable once InconsistentNaming
[RegisterComponent]
[NetworkedComponent]
[AutoGenerateComponentState]
public sealed partial class VisibleContrabandComponent : Component
{
    /// <summary>
    /// Loaded from prototype data and sent to clients in the generated component state; entities
    /// that omit it get ContrabandIconNone.
    /// </summary>
    [DataField, AutoNetworkedField]
    public ProtoId<ContrabandIconPrototype> StatusIcon = "ContrabandIconNone";
}
