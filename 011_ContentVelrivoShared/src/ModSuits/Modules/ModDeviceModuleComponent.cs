/*
 * Stores a required device prototype id and the networked uid of its entity, plus the container id
 * and the slot field for it.
 */
using Robust.Shared.Analyzers;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Mod module used to store a single holdable entity.
/// </summary>
[RegisterComponent]
[NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModDeviceModuleComponent : Component
{
    [DataField(required: true), AutoNetworkedField]
    public EntProtoId Device;

    /// <summary>
    /// Nullable, so null means no device entity is recorded.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? DeviceEntity;

    /// <summary>
    /// Defaults to "mod-device" and can be overridden in data.
    /// </summary>
    [DataField]
    public string ContainerId = "mod-device";

    /// <summary>
    /// Neither serialized nor networked; only exposed to view variables.
    /// </summary>
    [ViewVariables]
    public ContainerSlot DeviceContainer;
}
