using Robust.Shared.GameObjects;

namespace Content.Trauma.Common.RoundEnd;

/// <summary>
/// Raised when the emergency shuttle has docked.
/// </summary>
[ByRefEvent]
public record struct EmergencyShuttleDockedEvent();
