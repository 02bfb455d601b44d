/*
 * Networked component holding a prototype-set component registry and, at runtime, a list of
 * strings for each entity key.
 */
using System.Collections.Generic;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent]
public sealed partial class ModCaptureBagComponent : Component
{
    /// <summary>
    /// Loaded from prototype data; stays an empty registry when the prototype omits it.
    /// </summary>
    [DataField]
    public ComponentRegistry CaptiveComponents = new();

    /// <summary>
    /// Runtime-only and not a data field, so prototypes never fill it.
    /// </summary>
    [ViewVariables]
    public Dictionary<EntityUid, List<string>> Added = new();
}
