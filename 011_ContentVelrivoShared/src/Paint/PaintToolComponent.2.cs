using Robust.Shared.GameObjects;
using Robust.Shared.Maths;
using Robust.Shared.ViewVariables;
using Robust.Shared.GameStates;
using Robust.Shared.Analyzers;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using System.ComponentModel;

namespace Content.Velrivo.Shared.Paint;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class PaintToolComponent : Component
{
    /// <summary>
    /// Synced to clients with the other settings above CanErase; PixelsPerUnit, PixelsPerCharge and
    /// PixelDebt are not auto-networked.
    /// </summary>
    [DataField, AutoNetworkedField]
    public Color Color = Color.Black;

    [DataField, AutoNetworkedField]
    public PaintColorMode ColorMode; // dont really need anything more rn

    /// <summary>
    /// Clients receive both bounds, so MinBrushSize should not exceed MaxBrushSize.
    /// </summary>
    [DataField, AutoNetworkedField]
    public int MinBrushSize = 1; // not our fault if it's too big and client is lag

    [DataField, AutoNetworkedField]
    public int MaxBrushSize = 3;

    /// <summary>
    /// Defaults to false, so erasing needs an explicit prototype value.
    /// </summary>
    [DataField, AutoNetworkedField]
    public bool CanErase = false;

    /// <summary>
    /// Amount of pixels per unit of solution.
    /// </summary>
    [DataField]
    public int PixelsPerUnit = 128;

    /// <summary>
    /// Amount of pixels taken from PixelDebt per each charge.
    /// </summary>
    [DataField]
    public int PixelsPerCharge = 32;

    /// <summary>
    /// Bank account of our entire paint tool.
    /// </summary>
    [ViewVariables]
    public int PixelDebt = 0;
    /// <summary>
    /// Nullable, so code reading this must handle a tool with no solution set.
    /// </summary>
    [DataField]
    public string? Solution = default!;
}
