using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Text.Json;
using Content.Server.Administration.Logs;
using Content.Server.Administration.Managers;
using Content.Shared.Administration;
using Content.Shared.Administration.Logs;
using Content.Shared.Database;
using Content.Shared.GameTicking;
using Content.Velrivo.Shared.Paint;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Player;

namespace Content.Velrivo.Server.Paint;

/// <summary>
/// Records painting in the admin logs. Each painting log entry embeds the image itself in its
/// JSON document, read back with <see cref="IAdminLogManager.AllJson"/>.
/// </summary>
public sealed class PaintLogSystem : EntitySystem
{
    [Dependency] private readonly IAdminLogManager _adminLog = default!;
    [Dependency] private readonly IAdminManager _admin = default!;

    // Latest image logged this round, keyed by log token. Lets an admin opening a just-logged
    // entry load instantly rather than waiting on a database read-back. Cleared each round.
    // The JSON path is the source of truth, this is just a fast path.
    private readonly Dictionary<string, PaintImage> _roundImages = new();

    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<RoundRestartCleanupEvent>(OnRoundRestartCleanup);
        SubscribeNetworkEvent<PaintLogImageRequestEvent>(OnImageRequest);
    }

    private void OnRoundRestartCleanup(RoundRestartCleanupEvent ev)
    {
        _roundImages.Clear();
    }

    public void LogPainting(EntityUid surface, EntityUid user, int pixels, PaintImage image)
    {
        var log = new LogStringHandler(40, 3, _adminLog, out var enabled);
        // When logging is disabled, return before the image is cloned and encoded.
        if (!enabled)
            return;

        log.AppendFormatted(ToPrettyString(user), "user");
        log.AppendLiteral(" painted ");
        log.AppendFormatted(pixels, "pixels");
        log.AppendLiteral(" pixels on ");
        log.AppendFormatted(ToPrettyString(surface), "surface");
        Commit(ref log, image, LogImpact.Low);
    }

    public void LogFinished(EntityUid surface, EntityUid user, string title, PaintImage image)
    {
        var log = new LogStringHandler(40, 2, _adminLog, out var enabled);
        if (!enabled)
            return;

        log.AppendFormatted(ToPrettyString(user), "user");
        log.AppendLiteral(" finished and signed ");
        log.AppendFormatted(ToPrettyString(surface), "surface");
        log.AppendLiteral(" as \"");
        log.AppendLiteral(title);
        log.AppendLiteral("\"");
        // The title is also stored as its own value, separate from the message text.
        log.Values["title"] = title;
        Commit(ref log, image, LogImpact.Low);
    }

    public void LogCopied(EntityUid source, EntityUid copy, EntityUid? user, PaintImage image)
    {
        var log = new LogStringHandler(40, 3, _adminLog, out var enabled);
        if (!enabled)
            return;

        // A null user means the copy was made by a machine and not by a player.
        if (user != null)
            log.AppendFormatted(ToPrettyString(user.Value), "user");
        else
            log.AppendLiteral("A machine");

        log.AppendLiteral(" copied ");
        log.AppendFormatted(ToPrettyString(source), "source");
        log.AppendLiteral(" into ");
        log.AppendFormatted(ToPrettyString(copy), "copy");
        Commit(ref log, image, LogImpact.Low);
    }

    public void LogImageLoaded(EntityUid surface, ICommonSession? admin, string url, PaintImage image)
    {
        var log = new LogStringHandler(48, 2, _adminLog, out var enabled);
        if (!enabled)
            return;

        // The admin is null when the command ran from the server console.
        log.AppendFormatted(admin, "admin");
        log.AppendLiteral(" loaded an image from ");
        log.AppendLiteral(url);
        log.AppendLiteral(" onto ");
        log.AppendFormatted(ToPrettyString(surface), "surface");
        log.Values["url"] = url;
        Commit(ref log, image, LogImpact.Medium); // admin loads are worth a look, unlike ordinary artwork
    }

    private void Commit(ref LogStringHandler handler, PaintImage image, LogImpact impact)
    {
        var token = PaintLogToken.New();

        // Clone so a caller mutating its own buffer afterwards can't change what this log recorded.
        var owned = image.Clone();
        // The cache and the encoded log value both come from the same clone, so the fast path and
        // the JSON path return the same image.
        _roundImages[token] = owned;

        // The token has to appear in the message text, because OnImageRequest finds the entry by
        // searching for it.
        handler.AppendLiteral($" (painting {token})");
        handler.Values["token"] = token;
        // This key becomes the "image" property of the entry's JSON document, and OnImageRequest
        // reads it back by that name. Renaming it breaks read-back.
        handler.Values["image"] = PaintImageCodec.Encode(owned);

        _adminLog.Add(LogType.Painting, impact, ref handler);
    }

    private async void OnImageRequest(PaintLogImageRequestEvent msg, EntitySessionEventArgs args)
    {
        var session = args.SenderSession;

        // Only admins who can view logs may read images back.
        if (!_admin.HasAdminFlag(session, AdminFlags.Logs) || !PaintLogToken.IsValid(msg.Token))
        {
            // Requests that are unauthorised or carry an invalid token get no response at all.
            return;
        }

        // The cache is checked only after the permission check, so it never bypasses it.
        if (_roundImages.TryGetValue(msg.Token, out var cached))
        {
            RaiseNetworkEvent(new PaintLogImageResponseEvent(msg.Token, cached), session);
            return;
        }

        // Search the requested round, or the current one, for the entry by its token.
        var filter = new LogFilter
        {
            Round = msg.Round > 0 ? msg.Round : null,
            Types = new() { LogType.Painting },
            Search = msg.Token,
            Limit = 1,
        };

        // This stays null when no entry matched or the read failed. The client still gets a
        // response either way.
        PaintImage? image = null;
        try
        {
            await foreach (var doc in _adminLog.AllJson(filter))
            {
                // Each JsonDocument is disposed once its image has been extracted.
                using (doc)
                {
                    // Only the image blob matters here; the rest of the log message is for the
                    // normal panel display.
                    if (doc.RootElement.TryGetProperty("image", out var property) &&
                        property.ValueKind == JsonValueKind.String && property.GetString() is { } encoded)
                        image = PaintImageCodec.Decode(encoded);
                }

                // Only the first matching document is used, in line with Limit = 1.
                break;
            }
        }
        catch (Exception e)
        {
            // The error is logged and the requester is still answered, with a null image.
            Log.Error($"Failed to load painting {msg.Token} from admin logs: {e}");
        }

        RaiseNetworkEvent(new PaintLogImageResponseEvent(msg.Token, image), session);
    }
}
