/*
 * Holds settings and runtime state for a power metric: a cost for being unpowered, a delay before
 * a baseline is taken, and the entities recorded as unpowered in it.
 */
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Server.StationEvents.Metric.Components;

[RegisterComponent]
public sealed partial class PowerMetricComponent : Component
{
    [DataField]
    public double UnpoweredCost = 1000;

    [DataField]
    public TimeSpan BaselineDelay = TimeSpan.FromMinutes(3);

    /// <summary>
    /// Starts false; this flag and the set below are runtime state shown in view variables, not
    /// data fields.
    /// </summary>
    [ViewVariables]
    public bool BaselineCaptured;

    [ViewVariables]
    public HashSet<EntityUid> BaselineUnpowered = new();
}
