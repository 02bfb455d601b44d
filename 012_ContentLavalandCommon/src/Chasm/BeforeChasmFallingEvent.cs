using Robust.Shared.GameObjects;

namespace Content.Lavaland.Common.Chasm;

/// <summary>
/// Raised on the chasm before sending the victim down it.
/// </summary>
[ByRefEvent]
public partial record struct BeforeChasmFallingEvent(EntityUid Entity, bool Cancelled = false);
