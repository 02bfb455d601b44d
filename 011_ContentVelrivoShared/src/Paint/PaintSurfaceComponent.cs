using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Maths;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Timing;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.Paint;

/// <summary>
///     Encapsulates a paint surface consisting of palette-color chunks.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class PaintSurfaceComponent : Component
{
    /// <summary>
    ///     Defines the default size (in pixels) of the paint surface.
    /// </summary>
    [DataField]
    public Vector2i Size = new Vector2i(64, 64);

    /// <summary>
    ///     Defines the fill colour of the canvas for anything that hasn't been drawn on.
    /// </summary>
    [DataField]
    public Color Background = Color.White;

    /// <summary>
    ///     Defines the layer that this paint surface should be on.
    /// </summary>
    [DataField]
    public string Layer = "paint";

    /// <summary>
    ///     Represents whether or not the paint has been complete.
    /// </summary>
    [DataField]
    public bool Finished;

    /// <summary>
    ///     The title of the painting.
    /// </summary>
    [DataField]
    public string? Title;

    /// <summary>
    ///     The creator of the painting.
    /// </summary>
    [DataField]
    public string? Artist;

    /// <summary>
    ///     The image of the painting.
    /// </summary>
    [ViewVariables]
    public PaintImage Image = null!;

    /// <summary>
    ///     The game tick timing for each chunk.
    /// </summary>
    [ViewVariables]
    public GameTick[] ChunkModified = Array.Empty<GameTick>();

    /// <summary>
    ///     The game tick timing where the palette was last modified.
    /// </summary>
    [ViewVariables]
    public GameTick PaletteModified;
}
