/*
 * Component whose only data is a registry of component entries, which prototype data must supply.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;


namespace Content.Velrivo.Server.ComponentsRegistry;

[RegisterComponent]
public sealed partial class GrantComponentsStatusEffectComponent : Component
{
    /// <summary>
    /// Parent prototypes' entries are pushed into children even when a child sets this field.
    /// </summary>
    [DataField(required: true), AlwaysPushInheritance]
    public ComponentRegistry Components { get; private set; } = new();
}
