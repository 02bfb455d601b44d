using Content.Shared.Dataset;
using Content.Shared.EntityTable.EntitySelectors;
using Content.Shared.Radio;
using Content.Shared.Roles;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using System.Collections.Generic;

namespace Content.Velrivo.Server.StationEvents.DropPod;

[RegisterComponent, Access(typeof(DepartmentDropPodRuleSystem))]
public sealed partial class DepartmentDropPodRuleComponent : Component
{
    /// <summary>
    /// The department to use.
    /// </summary>
    [DataField(required: true)]
    public ProtoId<DepartmentPrototype> Department;

    /// <summary>
    /// The radio channel for CentCom transmissions.
    /// </summary>
    [DataField(required: true)]
    public ProtoId<RadioChannelPrototype> Channel;

    /// <summary>
    /// The jobs that are counted as core for the department event.
    /// </summary>
    [DataField]
    public List<ProtoId<JobPrototype>> TargetJobs = new();

    /// <summary>
    /// The stuff that will spawn inside of the drop pods.
    /// </summary>
    [DataField(required: true)]
    public EntityTableSelector Contents = default!;

    /// <summary>
    /// Localized problem for the pods to fix.
    /// </summary>
    [DataField(required: true)]
    public LocId Problem;

    /// <summary>
    /// Localized supplies for the pods to fix the departmental problem with.
    /// </summary>
    [DataField(required: true)]
    public LocId Supplies;

    /// <summary>
    /// The speaker to announce CentCom messages as.
    /// </summary>
    [DataField]
    public EntProtoId Speaker = "DropPodCommanderSpeaker";

    /// <summary>
    /// The name of the CentCom commander for the department event.
    /// </summary>
    [DataField]
    public LocId SpeakerName = "department-drop-pod-commander-name";

    /// <summary>
    /// Localized list of messages that CentCom sends during the event.
    /// </summary>
    [DataField]
    public List<LocId> Messages =
    [
        "department-drop-pod-message-1",
        "department-drop-pod-message-2",
        "department-drop-pod-message-3",
        "department-drop-pod-message-4",
    ];

    /// <summary>
    /// Dataset of first names for the department's commander. This field is not required, so an
    /// event that leaves it out falls back to the "NamesFirst" localized dataset. The stored value
    /// is only a prototype id, so it must name an existing LocalizedDatasetPrototype.
    /// </summary>
    [DataField]
    public ProtoId<LocalizedDatasetPrototype> FirstNames = "NamesFirst";

    /// <summary>
    /// Dataset of last names for the commander, paired with FirstNames. It is also optional, and an
    /// event that omits it uses the "NamesLast" localized dataset.
    /// </summary>
    [DataField]
    public ProtoId<LocalizedDatasetPrototype> LastNames = "NamesLast";
}
