using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.Bible;

/// <summary>
/// Raised on a mob smitten with a bible; User is who smote it.
/// </summary>
[ByRefEvent]
public readonly record struct BibleSmiteUsed(EntityUid User);
