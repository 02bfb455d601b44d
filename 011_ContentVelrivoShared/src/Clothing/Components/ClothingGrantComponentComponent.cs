using System.Collections.Generic;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.Clothing.Components;

/// <summary>
/// Allows clothing items to give a whitelisted set of components to another set of components,
/// for example: giving <see cref="PickpocketComponent"/> when a specific item is worn
/// </summary>
[RegisterComponent]
public sealed partial class ClothingGrantComponentComponent : Component
{
    /// <summary>
    /// Set of components to add to the wearer
    /// </summary>
    [DataField("component", required: true), AlwaysPushInheritance]
    public ComponentRegistry Components { get; private set; } = new();

    /// <summary>
    /// Not a data field, so this is never filled from the data files; it starts empty on each item
    /// and stays editable at runtime through view variables.
    /// </summary>
    [ViewVariables(VVAccess.ReadWrite)]
    public Dictionary<string, bool> Active = new();
}
