using Content.Shared.Silicons.Laws;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.CustomLawboard;

/// <summary>
/// Allows custom editing of borgboard laws.
/// </summary>
[RegisterComponent, NetworkedComponent]
[AutoGenerateComponentState]
public sealed partial class CustomLawboardComponent : Component
{
    /// <summary>
    /// Laws that will send to borg.
    /// </summary>
    [DataField, AutoNetworkedField]
    public List<SiliconLaw> Laws = new();
}
