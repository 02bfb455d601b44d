/*
 * Networked component holding a registry of components that prototype data must supply.
 */
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.ModSuits.Components;

[RegisterComponent, NetworkedComponent]
public sealed partial class ModSealedComponentsComponent : Component
{
    /// <summary>
    /// Marked required, so every prototype using this component has to define the registry.
    /// </summary>
    [DataField(required: true)]
    public ComponentRegistry Components = new();
}
