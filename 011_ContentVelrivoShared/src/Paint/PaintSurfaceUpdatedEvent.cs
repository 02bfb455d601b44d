using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.Paint;

/// <summary>
///     Raised when the paint surface gets updated.
/// </summary>
/// <param name="Chunks">The updated chunk indices.</param>
[ByRefEvent]
public readonly record struct PaintSurfaceUpdatedEvent(List<int> Chunks);
