using System.Collections.Generic;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Analyzers;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Common.Physics;

/// <summary>
///   Component used to give instructions on how to render joint visuals.
/// </summary>
[RegisterComponent, NetworkedComponent]
[AutoGenerateComponentState(false, false, false)]
public sealed partial class ComplexJointVisualsComponent : Component
{
    /// <summary>
    ///   Server instructions on how to render joint visuals for each linked entity.
    /// </summary>
    /// <remarks>
    ///   Automatically handles client and server side dictionary copying.
    /// </remarks>
    [AutoNetworkedField, ViewVariables(VVAccess.ReadWrite)]
    public Dictionary<NetEntity, ComplexJointVisualsData> Data = [];
}
