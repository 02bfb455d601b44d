using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Wraith.SaltLines;

/// <summary>
/// Event raised on an entity that is about to enter salted tiles; cancel it to prevent that
/// </summary>
[ByRefEvent]
public record struct AttemptSaltLineEvent(EntityUid User, bool Cancelled = false);
