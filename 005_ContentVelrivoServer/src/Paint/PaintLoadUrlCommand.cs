/*
 * Admin console command that checks its two arguments (a painting-surface entity and an http or
 * https URL), downloads the image with a size cap and timeout, and imports it on the thread pool
 * at the surface's size and background. It then writes the result onto the surface and records it
 * in the admin log. Execute is async void, so everything after the first await runs later. The
 * surface is therefore read before awaiting and looked up again afterwards. Transport and size
 * failures and image-format failures produce different error messages.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Network;
using Robust.Shared.Console;
using Robust.Shared.Maths;
using Content.Server.Administration;
using Content.Shared.Administration;
using Content.Velrivo.Shared.Paint;

namespace Content.Velrivo.Server.Paint;

/// <summary>
/// Downloads an image from a URL and loads it onto a blank canvas, resized to the surface
/// like every other image source.
/// </summary>
[AdminCommand(AdminFlags.Fun)]
public sealed class PaintLoadUrlCommand : LocalizedEntityCommands
{
    [Dependency] private readonly IHttpClientHolder _http = default!;
    [Dependency] private readonly PaintSurfaceSystem _paint = default!;
    [Dependency] private readonly PaintLogSystem _paintLog = default!;

    /// <summary>
    /// 8 MiB, that is 8,388,608 bytes, checked against Content-Length and again while reading the
    /// body.
    /// </summary>
    private const int MaxDownloadBytes = 8 * 1024 * 1024;
    private static readonly TimeSpan DownloadTimeout = TimeSpan.FromSeconds(15);

    public override string Command => "paintloadurl";

    public override async void Execute(IConsoleShell shell, string argStr, string[] args)
    {
        if (args.Length != 2)
        {
            shell.WriteError(Loc.GetString("shell-wrong-arguments-number"));
            return;
        }

        if (!NetEntity.TryParse(args[0], out var netEntity)
            || !EntityManager.TryGetEntity(netEntity, out var target)
            || !EntityManager.HasComponent<PaintSurfaceComponent>(target))
        {
            shell.WriteError(Loc.GetString("cmd-paintloadurl-bad-target", ("target", args[0])));
            return;
        }

        if (!Uri.TryCreate(args[1], UriKind.Absolute, out var uri)
            || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
        {
            shell.WriteError(Loc.GetString("cmd-paintloadurl-bad-url"));
            return;
        }

        shell.WriteLine(Loc.GetString("cmd-paintloadurl-downloading", ("url", uri.ToString())));

        // Resolve the surface dimensions on the game thread up front.
        var surface = EntityManager.GetComponent<PaintSurfaceComponent>(target.Value);
        // Read into locals so the import lambda captures plain values instead of touching the
        // component from another thread.
        var size = surface.Size;
        var background = surface.Background;

        byte[] data;
        PaintImage image;
        try
        {
            data = await Download(uri);
            // Decoding and resizing run on the thread pool, keeping that work off the thread
            // running the command.
            image = await Task.Run(() => PaintImageImporter.Import(data, size, background));
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or InvalidDataException or IOException)
        {
            shell.WriteError(Loc.GetString("cmd-paintloadurl-download-failed", ("error", e.Message)));
            return;
        }
        catch (Exception e) when (e is SixLabors.ImageSharp.ImageFormatException or NotSupportedException)
        {
            shell.WriteError(Loc.GetString("cmd-paintloadurl-bad-image", ("error", e.Message)));
            return;
        }

        // Apply it only if the surface still exists.
        if (!EntityManager.TryGetComponent(target, out PaintSurfaceComponent? live)
            || !_paint.SetImage((target.Value, live), image))
        {
            // SetImage returning false is reported the same way as a missing entity.
            shell.WriteError(Loc.GetString("cmd-paintloadurl-bad-target", ("target", args[0])));
            return;
        }

        _paintLog.LogImageLoaded(target.Value, shell.Player, uri.ToString(), image);

        shell.WriteLine(Loc.GetString("cmd-paintloadurl-success", ("target", EntityManager.ToPrettyString(target.Value))));
    }

    /// <summary>
    /// Downloads up to <see cref="MaxDownloadBytes"/> from the URL.
    /// </summary>
    private async Task<byte[]> Download(Uri uri)
    {
        // Per-request timeout rather than the shared client's blanket one.
        using var cancel = new CancellationTokenSource(DownloadTimeout);
        // ResponseHeadersRead returns once headers arrive, so the body can be streamed and capped
        // instead of buffered whole by the client.
        using var response = await _http.Client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
        response.EnsureSuccessStatusCode();

        // Reject obviously-large files up front, then enforce the limit while reading.
        if (response.Content.Headers.ContentLength is { } length && length > MaxDownloadBytes)
            throw new InvalidDataException(Loc.GetString("cmd-paintloadurl-too-large"));

        await using var stream = await response.Content.ReadAsStreamAsync(cancel.Token);
        using var memory = new MemoryStream();

        var buffer = new byte[81920];
        int read;
        while ((read = await stream.ReadAsync(buffer, cancel.Token)) > 0)
        {
            // The check happens before writing, so the stream never exceeds the cap. For example,
            // 8,380,000 stored plus 81,920 read gives 8,461,920, which is over 8,388,608 and
            // throws.
            if (memory.Length + read > MaxDownloadBytes)
                throw new InvalidDataException(Loc.GetString("cmd-paintloadurl-too-large"));

            memory.Write(buffer, 0, read);
        }

        return memory.ToArray();
    }

    public override CompletionResult GetCompletion(IConsoleShell shell, string[] args)
    {
        // The hint follows how many arguments have been typed so far, and nothing is offered past
        // the second.
        return args.Length switch
        {
            1 => CompletionResult.FromHint(Loc.GetString("cmd-paintloadurl-hint-target")),
            2 => CompletionResult.FromHint(Loc.GetString("cmd-paintloadurl-hint-url")),
            _ => CompletionResult.Empty,
        };
    }
}
