using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Clothing.Components;

/// <summary>
/// Allows clothing items to be coated in a buff, the buff is granted when a
/// clothing item is equipped and dropped when unequipped.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ClothingCoatingComponent : Component
{
    /// <summary>
    /// The buff grant to apply when equipping this item.
    /// </summary>
    [DataField(required: true), AlwaysPushInheritance]
    public ComponentRegistry Components { get; private set; } = new();

    /// <summary>
    /// The name of the buff.
    /// </summary>
    [DataField(required: true)]
    public string CoatingName = default!;
}
