namespace Content.Velrivo.Common.Gatherable;

/// <summary>
/// Raised on what was gathered; Gatherer is who or what gathered it, if known.
/// </summary>
[ByRefEvent]
public readonly record struct GatheredEvent(EntityUid? Gatherer);
