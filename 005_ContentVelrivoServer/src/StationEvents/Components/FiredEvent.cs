/*
 * Immutable value pairing an event prototype id with a time and chaos metrics.
 */
using Content.Velrivo.Server.StationEvents.Metric;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.StationEvents.Components;

public readonly record struct FiredEvent(EntProtoId Event, TimeSpan Time, ChaosMetrics Chaos);
