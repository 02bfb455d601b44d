/*
 * Holds the game director's Prometheus series as static fields, each registered once with the
 * default registry when the class is first touched. Callers set the gauge and increment the
 * counters, passing label values in the order each series declares its labels.
 */
using Prometheus;

namespace Content.Omu.Server.StationEvents.SecretDoublePlus;

/// <summary>
/// The game director's Prometheus metrics.
/// </summary>
public static class SecretDoublePlusMetrics
{
    /// <summary>
    /// These are the values for the sign label. A Prometheus counter only ever rises, so amounts
    /// that lower the score are counted in their own series, apart from those that raise it.
    /// </summary>
    public const string Positive = "positive";
    public const string Negative = "negative";

    public static readonly Gauge ChaosScore = Metrics.CreateGauge(
        "secret_double_plus_chaos_score", "The running chaos score.");

    public static readonly Counter ChaosFactor = Metrics.CreateCounter(
        "secret_double_plus_chaos_factor", "Chaos added by each factor, by sign.", "factor", "sign");

    public static readonly Counter AntagAmbientChaos = Metrics.CreateCounter(
        "secret_double_plus_antag_ambient_chaos", "Chaos added by living antags, by sign and role or objective.", "sign", "source");

    public static readonly Counter EventSelected = Metrics.CreateCounter(
        "secret_double_plus_event_selected", "Rules the director started.", "rule");

    public static readonly Counter SkippedEvents = Metrics.CreateCounter(
        "secret_double_plus_skipped_events", "Event ticks the director skipped.");
}
