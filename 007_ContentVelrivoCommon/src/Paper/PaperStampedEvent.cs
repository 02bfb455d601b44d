using Robust.Shared.GameObjects;

namespace Content.Velrivo.Common.Paper;

/// <summary>
/// Raised on whoever stamps a paper.
/// </summary>
[ByRefEvent]
public readonly record struct PaperStampedEvent;
