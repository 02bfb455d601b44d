/*
 * Holds a device selector's radial menu entries, the action prototype to use and the spawned
 * action entity, which is networked to clients; an empty instant action event accompanies it.
 */
using Content.Trauma.Common.RadialSelector;
using Content.Shared.Actions;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, AutoGenerateComponentState]
[NetworkedComponent]
public sealed partial class ModDeviceSelectorComponent : Component
{

    /// <summary>
    /// Null until assigned.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? SelectActionEntity;

    /// <summary>
    /// Must be given in YAML.
    /// </summary>
    [DataField(required: true)]
    public List<RadialSelectorEntry> Entries = new();

    /// <summary>
    /// Overridable per prototype.
    /// </summary>
    [DataField]
    public EntProtoId SelectAction = "ActionModSelectDevice";
}

public sealed partial class ModSelectDeviceActionEvent : InstantActionEvent
{
}
