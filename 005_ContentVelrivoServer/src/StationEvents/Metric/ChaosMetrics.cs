namespace Content.Velrivo.Server.StationEvents.Metric;

/// <summary>The kinds of chaos the station's metrics measure.</summary>
public enum ChaosMetric
{
    Cruelty,
    AdminSignals,
    Events,
    Spikes,
    Confidence,
    Uncertainty,
    CrewDead,
    CrewMissing,
    ThreatLevel,
}

/// <summary>How much good and bad chaos there is; equal when both amounts are.</summary>
[DataDefinition]
public sealed partial record ChaosMetrics
{
    [DataField]
    public float Good;

    [DataField]
    public float Bad;
}
