/*
 * Defines the messages a bound paint UI sends and receives. A stroke message carries a sequence
 * number, a stroke id, brush settings, an erase flag and a list of points. An acknowledgement
 * pairs a sequence number with a game tick. The remaining two are an undo request and a finish
 * request that carries a title.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Maths;
using Robust.Shared.Serialization;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.Paint;

[Serializable, NetSerializable]
public sealed class PaintStrokeMessage(
    int sequence,
    Color color,
    int brushSize,
    PaintBrushStyle style,
    PaintShape shape,
    bool erase,
    int strokeId,
    Vector2i[] points)
    : BoundUserInterfaceMessage
{
    public readonly int Sequence = sequence;
    public readonly int StrokeId = strokeId;
    public readonly Color Color = color;
    public readonly int BrushSize = brushSize;
    public readonly PaintBrushStyle Style = style;
    public readonly PaintShape Shape = shape;
    public readonly bool Erase = erase;
    public readonly Vector2i[] Points = points;
}

[Serializable, NetSerializable]
public sealed class PaintStrokeAckMessage(int sequence, GameTick tick) : BoundUserInterfaceMessage
{
    public readonly int Sequence = sequence;
    public readonly GameTick Tick = tick;
}

[Serializable, NetSerializable]
public sealed class PaintUndoMessage : BoundUserInterfaceMessage;

[Serializable, NetSerializable]
public sealed class PaintFinishMessage(string title) : BoundUserInterfaceMessage
{
    /// <summary>
    /// Title length limit; the constructor keeps the title exactly as given and does not check it.
    /// </summary>
    public const int MaxTitleLength = 32;

    public readonly string Title = title;
}
