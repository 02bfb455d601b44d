/*
 * Describes one candidate station event and the settings a chaos-based scheduler reads, filled
 * either from data fields or through the six-argument constructor.
 */
using System.Collections.Generic;
using Content.Velrivo.Common.StationEvents.SecretPlus;
using Content.Velrivo.Server.StationEvents.Metric;
using Content.Server.Database;
using Content.Server.GameTicking.Rules;
using Content.Server.StationEvents.Components;
using Content.Shared.Dataset;
using Content.Shared.Roles;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Server.StationEvents.Components;

/// <summary>
/// Holds all the possible events needed in <see cref="ChaosPlusRuleComponent"/>
/// </summary>
[DataDefinition]
public sealed partial class PossibleEvent
{
    /// <summary>
    /// Has no data field attribute, so it is not read from data; the six-argument constructor sets
    /// it, and view variables shows it read-only.
    /// </summary>
    [ViewVariables(VVAccess.ReadOnly)]
    public EntProtoId StationEvent;

    [DataField]
    public int Destruction;

    /// <summary>
    /// How many ghosts are required for this event to be valid for <see cref="ChaosPlusSchedulerSystem"/>
    /// </summary>
    [DataField]
    public int RequiredGhosts = 0;

    [DataField]
    public ChaosMetrics Chaos = new();

    /// <summary>
    /// Defaults to 1 when the data gives no weight.
    /// </summary>
    [DataField]
    public float Weight = 1f;

    /// <summary>
    /// Defaults to the "Neutral" event type prototype id.
    /// </summary>
    [DataField]
    public ProtoId<EventTypePrototype> EventType = "Neutral";

    [DataField]
    public HashSet<ProtoId<DepartmentPrototype>> Reinforces = new();

    [DataField]
    public int UnderstaffedBelow = 0;

    [DataField]
    public HashSet<ProtoId<DepartmentPrototype>> RequiresStaff = new();

    /// <summary>
    /// Lets the serializer create an instance before it assigns the data fields.
    /// </summary>
    public PossibleEvent()
    {
    }

    /// <summary>
    /// Reinforces, UnderstaffedBelow and RequiresStaff are not set here and keep their defaults of
    /// empty sets and zero.
    /// </summary>
    public PossibleEvent(EntProtoId stationEvent, ChaosMetrics chaos, float weight, int destruction, int requiredGhosts, ProtoId<EventTypePrototype> eventType)
    {
        StationEvent = stationEvent;
        Chaos = chaos;
        Weight = weight;
        Destruction = destruction;
        RequiredGhosts = requiredGhosts;
        EventType = eventType;
    }
}
