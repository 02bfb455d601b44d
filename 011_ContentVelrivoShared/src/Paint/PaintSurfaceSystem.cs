namespace Content.Velrivo.Shared.Paint;

/// <summary>
/// The paint surface system the server runs; the shared half holds all of its logic.
/// </summary>
public sealed class PaintSurfaceSystem : SharedPaintSurfaceSystem;
