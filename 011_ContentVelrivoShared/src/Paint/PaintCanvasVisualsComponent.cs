/*
 * Holds per-entity settings for drawing a paint canvas: which sprite files supply the backing and
 * frame, which size key and backing state to show, and the scale and offsets of the paint layer.
 * Fields marked AutoNetworkedField are sent to clients, and an event is raised after that state is
 * applied.
 */
using System.Numerics;
using Robust.Shared.Analyzers;
using Robust.Shared.Collections;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Log;
using Robust.Shared.Map;
using Robust.Shared.Maths;
using Robust.Shared.Physics;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Utility;
using System.Collections.Frozen;
using System.Text.Json.Serialization;
using Robust.Shared.ComponentTrees;
using Robust.Shared.Containers;


namespace Content.Velrivo.Shared.Paint;

[RegisterComponent]
[NetworkedComponent]
[AutoGenerateComponentState(raiseAfterAutoHandleState: true)]
public sealed partial class PaintCanvasVisualsComponent : Component
{
    /// <summary>
    /// Nullable and networked, so clients receive it together with the other networked fields.
    /// </summary>
    [DataField, AutoNetworkedField]
    public string? Frame;

    /// <summary>
    /// The two sprite paths are data fields but not networked, so each side keeps the value from
    /// its own prototype or the default.
    /// </summary>
    [DataField]
    public ResPath BackingSprite =
        new ResPath("_Velrivo/Objects/Fun/canvas.rsi");

    [DataField]
    public ResPath FrameSprite =
        new ResPath("_Velrivo/Objects/Fun/painting_frames.rsi");

    [DataField, AutoNetworkedField]
    public string SizeKey = "24x24";

    [DataField, AutoNetworkedField]
    public string BackingState = "canvas_24x24";

    /// <summary>
    /// Scale and both offsets are networked vectors; the offsets default to zero.
    /// </summary>
    [DataField, AutoNetworkedField]
    public Vector2 PaintScale = new Vector2(0.375f, 0.375f);

    [DataField, AutoNetworkedField]
    public Vector2 PaintOffset = Vector2.Zero;

    [DataField, AutoNetworkedField]
    public Vector2 EaselOffset = Vector2.Zero;
}
