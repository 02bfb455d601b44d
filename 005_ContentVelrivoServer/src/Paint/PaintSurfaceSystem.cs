using Content.Velrivo.Shared.Paint;

namespace Content.Velrivo.Server.Paint;

/// <summary>
/// The server's paint surfaces: strokes, undo and finishing from the paint window, each written to the admin log.
/// </summary>
public sealed class PaintSurfaceSystem : SharedPaintSurfaceSystem
{
    [Dependency] private readonly PaintLogSystem _paintLog = default!;
    [Dependency] private readonly SharedUserInterfaceSystem _ui = default!;

    /// <summary>Each painter's strokes on each surface, newest last, as the pixels they changed (from, to).</summary>
    private readonly Dictionary<(EntityUid Surface, EntityUid User), List<Dictionary<int, (byte From, byte To)>>> _undo = new();

    /// <summary>How many strokes a painter can take back.</summary>
    private const int MaxUndo = 16;

    public override void Initialize()
    {
        base.Initialize();

        Subs.BuiEvents<PaintSurfaceComponent>(PaintUiKey.Key, subs =>
        {
            subs.Event<PaintStrokeMessage>(OnStroke);
            subs.Event<PaintUndoMessage>(OnUndo);
            subs.Event<PaintFinishMessage>(OnFinish);
        });
        SubscribeLocalEvent<PaintSurfaceComponent, ComponentShutdown>(OnShutdown);
    }

    private void OnShutdown(Entity<PaintSurfaceComponent> ent, ref ComponentShutdown args)
    {
        foreach (var key in _undo.Keys.Where(k => k.Surface == ent.Owner).ToList())
            _undo.Remove(key);
    }

    /// <summary>A stroke with the tool in hand, in its colour and within its brush sizes; the painter's client is told it was done.</summary>
    private void OnStroke(Entity<PaintSurfaceComponent> ent, ref PaintStrokeMessage args)
    {
        var user = args.Actor;
        if (ent.Comp.Finished
            || !TryGetActiveTool(user, out var tool)
            || !PaintBrush.IsValidStroke(args.Points, args.Shape, ent.Comp.Size)
            || args.Erase && !tool.Value.Comp.CanErase
            || !args.Erase && !HasPaint(tool.Value))
            return;

        var size = Math.Clamp(args.BrushSize, tool.Value.Comp.MinBrushSize, tool.Value.Comp.MaxBrushSize);
        var color = GetToolColor(tool.Value, args.Color);
        var changes = new Dictionary<int, (byte, byte)>();
        var pixels = ApplyStroke(ent, args.Points, args.Shape, size, args.Style, args.Sequence, color, args.Erase, changes);

        _ui.ServerSendUiMessage(ent, PaintUiKey.Key, new PaintStrokeAckMessage(args.Sequence, Timing.CurTick), user);
        if (pixels == 0)
            return;

        if (!_undo.TryGetValue((ent.Owner, user), out var strokes))
            _undo[(ent.Owner, user)] = strokes = new();
        strokes.Add(changes);
        if (strokes.Count > MaxUndo)
            strokes.RemoveAt(0);

        _paintLog.LogPainting(ent, user, pixels, ent.Comp.Image);
    }

    /// <summary>Takes back the painter's last stroke, leaving pixels painted over since then.</summary>
    private void OnUndo(Entity<PaintSurfaceComponent> ent, ref PaintUndoMessage args)
    {
        if (ent.Comp.Finished
            || !_undo.TryGetValue((ent.Owner, args.Actor), out var strokes)
            || strokes.Count == 0)
            return;

        var last = strokes[^1];
        strokes.RemoveAt(strokes.Count - 1);
        RestorePixels(ent, last);
    }

    /// <summary>Signs the painting with its title and the painter's name; a finished painting takes no more paint.</summary>
    private void OnFinish(Entity<PaintSurfaceComponent> ent, ref PaintFinishMessage args)
    {
        var title = args.Title.Trim();
        if (ent.Comp.Finished || title.Length == 0)
            return;

        if (title.Length > PaintFinishMessage.MaxTitleLength)
            title = title[..PaintFinishMessage.MaxTitleLength];

        ent.Comp.Finished = true;
        ent.Comp.Title = title;
        ent.Comp.Artist = Name(args.Actor);
        Dirty(ent);

        foreach (var key in _undo.Keys.Where(k => k.Surface == ent.Owner).ToList())
            _undo.Remove(key);

        _ui.CloseUi(ent, PaintUiKey.Key, args.Actor);
        _paintLog.LogFinished(ent, args.Actor, title, ent.Comp.Image);
    }
}
