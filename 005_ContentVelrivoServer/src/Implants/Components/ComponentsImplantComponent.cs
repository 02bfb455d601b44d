using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.Implants.Components;

/// <summary>An implant that adds components to its body and removes others while it is implanted.</summary>
[RegisterComponent]
public sealed partial class ComponentsImplantComponent : Component
{
    [DataField]
    public ComponentRegistry? Added;

    [DataField]
    public ComponentRegistry? Removed;
}
