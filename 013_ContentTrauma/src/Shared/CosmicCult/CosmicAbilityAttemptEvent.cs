namespace Content.Trauma.Shared.CosmicCult;

/// <summary>
/// Raised on the performer to check if they are able to evoke an ability.
/// </summary>
[ByRefEvent]
public record struct CosmicAbilityAttemptEvent(EntityUid Target, bool PlayEffects = false, bool Cancelled = false);
