/*
 * Holds per-entity joint visual data on a networked component whose state is generated
 * automatically, so clients receive the dictionary.
 */
using System.Collections.Generic;
using Content.Velrivo.Common.Physics;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Common.Physics;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ComplexJointVisualsComponent : Component
{
    /// <summary>
    /// Keyed by NetEntity, so keys stay valid across server and client.
    /// </summary>
    [AutoNetworkedField, ViewVariables(VVAccess.ReadWrite)]
    public Dictionary<NetEntity, ComplexJointVisualsData> Data = new();
}
