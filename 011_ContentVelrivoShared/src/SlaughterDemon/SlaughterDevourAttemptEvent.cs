namespace Content.Velrivo.Shared.SlaughterDemon;

/// <summary>
/// Raised on the target when a demon tries to devour it. A handler that takes something sets Handled;
/// one that refuses sets Cancelled.
/// </summary>
[ByRefEvent]
public record struct SlaughterDevourAttemptEvent(EntityUid Devourer)
{
    public bool Handled;
    public bool Cancelled;
}
