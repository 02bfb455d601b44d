using System.Collections.Generic;
using Content.Velrivo.Common.Physics;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Common.Physics;

/// <summary>
///   Component used to give instructions on how to render joint visuals.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ComplexJointVisualsComponent : Component
{
    /// <summary>
    ///   Server instructions on how to render joint visuals for each linked entity.
    /// Keyed by NetEntity so keys name the same entity on server and clients; included in generated
    /// state.
    /// </summary>
    /// <remarks>
    ///   Automatically handles client and server side dictionary copying.
    /// </remarks>
    [AutoNetworkedField, ViewVariables(VVAccess.ReadWrite)]
    public Dictionary<NetEntity, ComplexJointVisualsData> Data = new();
}
