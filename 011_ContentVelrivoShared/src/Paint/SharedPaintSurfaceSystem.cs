/*
 * Keeps a paint surface's indexed-colour image and syncs it over the network, and resolves which
 * colour a held tool paints with. ApplyStroke, RestorePixels and SetImage edit pixels or the
 * palette and stamp the current tick into ChunkModified or PaletteModified. OnGetState compares
 * those stamps with FromTick and sends only newer chunks and the palette, or the whole image to
 * observers at or before CreationTick. OnHandleState applies either state and raises
 * PaintSurfaceUpdatedEvent. Pixel edits made without stamping would not be sent in deltas.
 */
using System.Diagnostics.CodeAnalysis;
using Content.Shared.Chemistry.Components.SolutionManager;
using Content.Shared.Chemistry.EntitySystems;
using Content.Shared.Crayon;
using Content.Shared.Examine;
using Content.Shared.Hands.Components;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Interaction;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;
using Robust.Shared.Timing;
using Robust.Shared.Utility;

namespace Content.Velrivo.Shared.Paint;

public abstract partial class SharedPaintSurfaceSystem : EntitySystem
{
    [Dependency] protected readonly IGameTiming Timing = default!;
    [Dependency] private readonly SharedHandsSystem _hands = default!;
    [Dependency] private readonly IPrototypeManager _proto = default!;
    [Dependency] protected readonly SharedSolutionContainerSystem Solutions = default!;
    [Dependency] private readonly SharedUserInterfaceSystem _ui = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<PaintSurfaceComponent, ComponentInit>(OnInit);
        SubscribeLocalEvent<PaintSurfaceComponent, ComponentGetState>(OnGetState);
        SubscribeLocalEvent<PaintSurfaceComponent, ComponentHandleState>(OnHandleState);
        SubscribeLocalEvent<PaintSurfaceComponent, InteractUsingEvent>(OnInteractUsing);
        SubscribeLocalEvent<PaintSurfaceComponent, ExaminedEvent>(OnExamined);
    }

    private void OnInit(Entity<PaintSurfaceComponent> ent, ref ComponentInit args)
    {
        // An image that already exists is kept; only a surface without one gets a canvas built
        // from Size and Background, plus one tick slot per chunk.
        if (ent.Comp.Image != null)
            return;

        ent.Comp.Image = new PaintImage(ent.Comp.Size.X, ent.Comp.Size.Y, ent.Comp.Background);
        ent.Comp.ChunkModified = new GameTick[PaintChunks.Count(ent.Comp.Size)];
    }

    private void OnGetState(Entity<PaintSurfaceComponent> ent, ref ComponentGetState args)
    {
        var image = ent.Comp.Image;
        // With no image, no state is set at all, so observers receive nothing for this surface.
        if (image == null)
            return;

        // New observers get the surface in full; everyone else gets a delta.
        if (args.FromTick <= ent.Comp.CreationTick)
        {
            args.State = new PaintSurfaceComponentState(
                image.Size,
                image.Palette.ToArray(),
                (byte[]) image.Pixels.Clone(),
                ent.Comp.Finished,
                ent.Comp.Title,
                ent.Comp.Artist);
            return;
        }

        // A null palette tells the receiver to keep its own. For example, with PaletteModified at
        // tick 500, a FromTick of 480 includes the palette and a FromTick of 510 does not.
        var palette = ent.Comp.PaletteModified >= args.FromTick
            ? image.Palette.ToArray()
            : null;

        var chunks = new Dictionary<int, byte[]>();
        // Only chunks stamped at or after FromTick are copied. With ChunkModified {0, 120, 95} and
        // FromTick 100, only chunk 1 is sent.
        for (var i = 0; i < ent.Comp.ChunkModified.Length; i++)
        {
            if (ent.Comp.ChunkModified[i] >= args.FromTick)
                chunks[i] = PaintChunks.Read(image.Pixels, image.Size, i);
        }

        args.State = new PaintSurfaceComponentDeltaState(
            palette,
            chunks,
            ent.Comp.Finished,
            ent.Comp.Title,
            ent.Comp.Artist);
    }

    private void OnHandleState(Entity<PaintSurfaceComponent> ent, ref ComponentHandleState args)
    {
        switch (args.Current)
        {
            case PaintSurfaceComponentDeltaState delta:
            {
                var image = ent.Comp.Image;
                // A delta can only patch an existing image, so one that arrives before any full
                // state is dropped, metadata included.
                if (image == null)
                    return;

                ent.Comp.Finished = delta.Finished;
                ent.Comp.Title = delta.Title;
                ent.Comp.Artist = delta.Artist;

                if (delta.Palette != null)
                {
                    // The palette is replaced as a whole list rather than merged, so indices match
                    // the sender's.
                    image.Palette.Clear();
                    image.Palette.AddRange(delta.Palette);
                }

                // Holds only the chunks actually written, so listeners can repaint just those.
                var changed = new List<int>(delta.Chunks.Count);
                var count = PaintChunks.Count(image.Size);
                foreach (var (index, data) in delta.Chunks)
                {
                    // A chunk may have been produced against a different size.
                    if (index < 0 || index >= count)
                        continue;

                    PaintChunks.Write(image.Pixels, image.Size, index, data);
                    changed.Add(index);
                }

                var updated = new PaintSurfaceUpdatedEvent(changed);
                RaiseLocalEvent(ent, ref updated);
                break;
            }
            case PaintSurfaceComponentState state:
            {
                ent.Comp.Size = state.Size;
                ent.Comp.Finished = state.Finished;
                ent.Comp.Title = state.Title;
                ent.Comp.Artist = state.Artist;
                // Palette and pixels are copied so the component never shares arrays with the
                // received state object.
                ent.Comp.Image = new PaintImage(
                    state.Size.X,
                    state.Size.Y,
                    new List<Color>(state.Palette),
                    (byte[]) state.Pixels.Clone());
                ent.Comp.ChunkModified = new GameTick[PaintChunks.Count(state.Size)];

                // A replaced canvas needs a full repaint, not just the chunks it names.
                var updated = new PaintSurfaceUpdatedEvent(null);
                RaiseLocalEvent(ent, ref updated);
                break;
            }
        }
    }

    private void OnInteractUsing(
        EntityUid uid,
        PaintSurfaceComponent component,
        InteractUsingEvent args)
    {
        // The surface reacts only to an unhandled interaction made with a paint tool, and only if
        // it has the paint UI. Setting Handled stops later handlers from acting on the same click.
        if (args.Handled || !HasComp<PaintToolComponent>(args.Used))
            return;

        if (!_ui.HasUi(uid, PaintUiKey.Key))
            return;

        _ui.OpenUi(uid, PaintUiKey.Key, args.User);
        args.Handled = true;
    }

    private void OnExamined(Entity<PaintSurfaceComponent> ent, ref ExaminedEvent args)
    {
        if (!ent.Comp.Finished)
            return;

        args.PushMarkup(
            Loc.GetString(
                "paint-examine-finished",
                ("title", FormattedMessage.EscapeText(ent.Comp.Title ?? Loc.GetString("paint-untitled"))),
                ("artist", FormattedMessage.EscapeText(ent.Comp.Artist ?? Loc.GetString("paint-unknown-artist")))));
    }

    /// <summary>
    /// A tool counts only while it is what the user is holding.
    /// </summary>
    public bool TryGetActiveTool(
        EntityUid user,
        [NotNullWhen(true)] out Entity<PaintToolComponent>? tool)
    {
        tool = null;
        if (_hands.GetActiveItem(user) is not {} held || !TryComp(held, out PaintToolComponent? comp))
            return false;

        tool = (held, comp);
        return true;
    }

    public bool AllowsColorPicker(Entity<PaintToolComponent> tool)
    {
        // Picker tools always allow free colour choice, and crayon tools allow it only if they
        // have a crayon with SelectableColor. Every other mode uses a fixed colour.
        return tool.Comp.ColorMode switch
        {
            PaintColorMode.Picker => true,
            PaintColorMode.Crayon => TryComp(tool, out CrayonComponent? crayon) && crayon.SelectableColor,
            _ => false,
        };
    }

    /// <summary>
    /// Checks sources in order: the requested colour if picking is allowed, then the crayon colour,
    /// then a non-empty solution's mixed colour, then the tool's own Color. For example, a Solution
    /// tool whose solution is empty falls through to tool.Comp.Color. Every result is quantized.
    /// </summary>
    public Color GetToolColor(Entity<PaintToolComponent> tool, Color requested)
    {
        if (AllowsColorPicker(tool))
            return PaintImage.Quantize(requested);

        if (tool.Comp.ColorMode == PaintColorMode.Crayon
            && TryComp(tool, out CrayonComponent? crayon))
            return PaintImage.Quantize(crayon.Color);

        if (tool.Comp.ColorMode == PaintColorMode.Solution
            && Solutions.TryGetSolution(
                tool.Owner,
                tool.Comp.Solution,
                out _,
                out var solution) && solution.Volume > 0)
        {
            return PaintImage.Quantize(solution.GetColor(_proto));
        }

        return PaintImage.Quantize(tool.Comp.Color);
    }

    public bool HasPaint(Entity<PaintToolComponent> tool)
    {
        // Only Solution mode can run dry. It needs the solution to be found and to hold volume
        // above zero, while every other mode always counts as having paint.
        return tool.Comp.ColorMode != PaintColorMode.Solution
               || Solutions.TryGetSolution(
                   tool.Owner,
                   tool.Comp.Solution,
                   out _,
                   out var solution) && solution.Volume > 0;
    }

    public virtual bool SetImage(Entity<PaintSurfaceComponent> ent, PaintImage image)
    {
        // Rejects a wrong size, a pixel array that does not match width times height, an empty
        // palette or one above MaxPalette. On rejection the component stays unchanged.
        if (image.Size != ent.Comp.Size
            || image.Pixels.Length != image.Width * image.Height
            || image.Palette.Count == 0
            || image.Palette.Count > PaintImage.MaxPalette)
        {
            return false;
        }

        ent.Comp.Image = image;
        // Stamping the palette and every chunk with the current tick makes the next delta carry
        // the whole replacement image.
        ent.Comp.PaletteModified = Timing.CurTick;
        ent.Comp.ChunkModified = new GameTick[PaintChunks.Count(image.Size)];
        Array.Fill(ent.Comp.ChunkModified, Timing.CurTick);

        Dirty(ent);
        return true;
    }

    /// <summary>
    /// Scratch set reused across ApplyStroke calls to avoid allocating. Because it is a set, a
    /// pixel covered by several brush stamps is counted once.
    /// </summary>
    private readonly HashSet<int> _strokePixels = new();

    /// <summary>
    /// Rasterises one stroke onto the image, editing only pixels that will
    /// actually change so that undo and the dirty mask stay small.
    /// </summary>
    /// <returns>The number of pixels changed.</returns>
    public int ApplyStroke(
        Entity<PaintSurfaceComponent> ent,
        ReadOnlySpan<Vector2i> points,
        PaintShape shape,
        int brushSize,
        PaintBrushStyle style,
        int seed,
        Color color,
        bool erase,
        Dictionary<int, (byte, byte)>? changes = null)
    {
        var image = ent.Comp.Image;
        if (image == null)
            return 0;

        // Cleared first because the set still holds the previous stroke's pixels.
        _strokePixels.Clear();
        PaintBrush.Rasterize(points, shape, brushSize, style, seed, image.Size, _strokePixels);

        if (_strokePixels.Count == 0)
            return 0;

        var newPalette = false;
        // Erasing writes palette index 0. Painting looks up the colour and may append it to the
        // palette, which sets newPalette.
        var index = erase ? (byte) 0 : image.FindOrAddColor(color, out newPalette);

        if (newPalette)
            ent.Comp.PaletteModified = Timing.CurTick;

        var applied = 0;
        foreach (var pixel in _strokePixels)
        {
            var old = image.Pixels[pixel];
            // Pixels that already hold the target index are skipped, keeping the change map, chunk
            // stamps and count small.
            if (old == index)
                continue;

            if (changes != null)
            {
                // Keep the first colour of a pixel that one packet touches twice
                // (overlapping strides) so undo still restores the true original.
                changes[pixel] = changes.TryGetValue(pixel, out var previous)
                    ? (previous.Item1, index)
                    : (old, index);
            }

            image.Pixels[pixel] = index;
            // Each changed pixel stamps its chunk so the next delta includes it.
            ent.Comp.ChunkModified[PaintChunks.ChunkOf(image.Size, pixel)] = Timing.CurTick;
            applied++;
        }

        // A palette that grew is dirtied even with no pixel changes, so the new entry still
        // reaches clients.
        if (applied > 0 || newPalette)
            Dirty(ent);

        return applied;
    }

    /// <summary>
    /// Applies per-pixel colours, as used by undo and stroke replay. Pixels
    /// that no longer hold the expected colour are skipped, so a stale or
    /// duplicated undo cannot stomp on later drawing.
    /// </summary>
    public int RestorePixels(
        Entity<PaintSurfaceComponent> ent,
        Dictionary<int, (byte From, byte To)> changes)
    {
        var image = ent.Comp.Image;
        if (image == null)
            return 0;

        var restored = 0;
        // Each entry maps a pixel index to (From, To), the same shape ApplyStroke records, and
        // writing From reverses the change.
        foreach (var (pixel, (from, to)) in changes)
        {
            if (pixel < 0 || pixel >= image.Pixels.Length)
                continue;
            // For example, with entry (3, 7) the pixel goes back to 3 only if it still holds 7 and
            // the palette has more than three entries. If it was later painted to 2, the entry is
            // skipped.
            if (image.Pixels[pixel] != to || from >= image.Palette.Count)
                continue;

            image.Pixels[pixel] = from;
            ent.Comp.ChunkModified[PaintChunks.ChunkOf(image.Size, pixel)] = Timing.CurTick;
            restored++;
        }

        // Dirtied only when at least one pixel was actually restored.
        if (restored > 0)
            Dirty(ent);

        return restored;
    }
}
