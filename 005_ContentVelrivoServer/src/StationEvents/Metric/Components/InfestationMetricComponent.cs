/*
 * Holds tunable weights for an infestation metric: a cost for kudzu, a cost for vermin, and which
 * NPC factions count as vermin. All three can be set from prototype data.
 */
using Content.Shared.NPC.Prototypes;
using Robust.Shared.Prototypes;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.StationEvents.Metric.Components;

[RegisterComponent]
public sealed partial class InfestationMetricComponent : Component
{
    [DataField]
    public double KudzuCost = 0.25;

    [DataField]
    public double VerminCost = 2;

    /// <summary>
    /// Defaults to two faction IDs; being a set, a repeated faction is stored once.
    /// </summary>
    [DataField]
    public HashSet<ProtoId<NpcFactionPrototype>> VerminFactions = [
        "Mouse",
        "SimpleNeutral"
    ];
}
