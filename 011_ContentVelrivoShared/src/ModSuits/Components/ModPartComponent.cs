/*
 * Networked component holding a suit part's state (the slot it fills, its owning suit, whether it
 * is sealed) plus the popups and sound for sealing, with access limited to ModSuitSystem.
 */
using System.Numerics;
using Content.Shared.Inventory;
using Content.Shared.Actions;
using Robust.Shared.Audio;
using Robust.Shared.Containers;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.ModSuits.Components;

[RegisterComponent, NetworkedComponent]
[AutoGenerateComponentState]
[Access(typeof(Systems.ModSuitSystem))]
public sealed partial class ModPartComponent : Component
{
    [DataField, AutoNetworkedField]
    public string Slot = string.Empty;

    /// <summary>
    /// Null when no suit entity is set; networked with the generated component state.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? Suit;

    [DataField]
    public string StoredContainerId = "mod-part-stored";

    /// <summary>
    /// Networked so clients see the current seal state.
    /// </summary>
    [DataField, AutoNetworkedField]
    public bool Sealed;

    [DataField]
    public LocId SealUpPopup = "modsuit-part-seal-up";

    [DataField]
    public LocId SealDownPopup = "modsuit-part-seal-down";

    [DataField]
    public SoundSpecifier SealSound = new SoundPathSpecifier("/Audio/Mecha/mechmove03.ogg");

    /// <summary>
    ///     Contianer for the part when stored.
    /// </summary>
    [ViewVariables]
    public ContainerSlot StoredContainer = default!;
}
