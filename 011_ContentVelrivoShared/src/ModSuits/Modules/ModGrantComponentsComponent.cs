using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Component that grants additional components to the suit or the user when toggled.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModGrantComponentsModuleComponent : Component
{
    /// <summary>
    /// Where to grant components to (suit or user)
    /// </summary>
    [DataField]
    public ModGrantTarget Target;
    [DataField]
    public string? Slot;
    /// <summary>
    /// Must be set in every prototype using this component, since the field is marked required.
    /// </summary>
    [DataField(required: true)]
    public ComponentRegistry Components = new();

    [DataField]
    public bool ToggleItem;

    /// <summary>
    /// The entity that this module is currently granted to.
    /// This will be null while the module is off, or while it is on with nothing to grant to (no wearer, slot or part).
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? GrantedTo;
}

public enum ModGrantTarget
{
    /// <summary>
    /// Listed first, so Suit is the value Target holds when a prototype leaves it unset.
    /// </summary>
    Suit,
    Wearer,
    Part
}
