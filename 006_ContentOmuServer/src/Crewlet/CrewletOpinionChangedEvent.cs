namespace Content.Omu.Server.Crewlet;

/// <summary>
/// Raised when a player's opinion of a crewlet changes.
/// </summary>
[ByRefEvent]
public readonly record struct CrewletOpinionChangedEvent(
    EntityUid Person,
    float Opinion,
    CrewletOpinionReason Reason);
