/*
 * Stores a drop pod's spawn options and landing timing as data fields, which only DropPodSystem
 * may write.
 */
using System;
using System.Collections.Generic;
using Content.Shared.EntityTable.EntitySelectors;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;

namespace Content.Velrivo.Shared.DropPod;

[RegisterComponent]
[AutoGenerateComponentPause]
[Access(typeof(DropPodSystem))]
public sealed partial class DropPodComponent : Component
{
    public const string ContainerId = "drop_pod_contents";

    [DataField]
    public EntityTableSelector? Table;

    [DataField]
    public List<EntProtoId> Contents = new();

    /// <summary>
    /// Absolute landing time, serialized as an offset from the current time and shifted forward
    /// while the entity is paused.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer))]
    [AutoPausedField]
    public TimeSpan LandTime;

    /// <summary>
    /// A plain duration, unlike LandTime, so it is neither offset-serialized nor shifted on pause.
    /// </summary>
    [DataField]
    public TimeSpan LandDelay = TimeSpan.FromSeconds(9.75);
}
