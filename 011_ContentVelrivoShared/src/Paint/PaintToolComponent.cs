/*
 * Holds a paint tool's settings. Fields marked AutoNetworkedField are sent to clients through the
 * generated component state. The other fields are only loaded from prototypes or kept locally.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Analyzers;
using Robust.Shared.Maths;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.Paint;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class PaintToolComponent : Component
{
    [DataField, AutoNetworkedField]
    public PaintColorMode ColorMode;

    [DataField, AutoNetworkedField]
    public Color Color = Color.Black;

    [DataField, AutoNetworkedField]
    public int MinBrushSize = 1;

    /// <summary>
    /// Upper end of the brush size range that starts at MinBrushSize; the defaults set it to 1 and
    /// 3.
    /// </summary>
    [DataField, AutoNetworkedField]
    public int MaxBrushSize = 3;

    /// <summary>
    /// Not networked; null means no solution is named.
    /// </summary>
    [DataField]
    public string? Solution;

    [DataField]
    public int PixelsPerUnit = 128;

    [DataField]
    public int PixelsPerCharge;

    /// <summary>
    /// Runtime-only counter: it is not a DataField, so it is neither loaded from prototypes nor
    /// networked.
    /// </summary>
    [ViewVariables]
    public int PixelDebt;

    /// <summary>
    /// If this pen can draw a transparent color.
    /// </summary>
    [DataField, AutoNetworkedField]
    public bool CanErase;
}
