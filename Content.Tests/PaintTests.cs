/*
 * Boots a server next to a loopback HTTP server and tests two things: the paint load-URL console
 * command and the paint window's bound-UI messages. The checks cover canvas pixels, stroke
 * acknowledgements and admin log entries. The HttpListener serves a fixed body chosen by request
 * path, on a background task that lives as long as the test instance. Run executes a command and
 * ticks the server until a final console line appears, and between ticks it asserts that nothing
 * changed. The second test also gets a finished painting back through its log token, before and
 * after a round restart.
 */
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using Content.Host;
using Content.Server.Administration.Logs;
using Content.Server.Administration.Managers;
using Content.Server.GameTicking;
using Content.Shared.Administration;
using Content.Shared.Database;
using Content.Shared.Hands.EntitySystems;
using Content.Velrivo.Shared.Paint;
using Robust.Server.Player;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Maths;
using Robust.Shared.Network;
using Robust.Shared.Player;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Color = Robust.Shared.Maths.Color;

namespace Content.Tests;

/// <summary>Paint (005 server half): loading an image from a URL, painting through the window, the logged images.</summary>
public sealed class PaintTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so every test gets its own booted
    /// server, and Dispose shuts it down.
    /// </summary>
    private readonly ServerHost _server = ServerHost.Boot([]);
    private readonly HttpListener _http = new();
    private readonly string _url;

    public PaintTests()
    {
        // A local file server on a free loopback port: a 4x4 red PNG, some text, a body too large to take and one cut off.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 lets the operating system choose a free port. The probe is stopped straight away
        // so that HttpListener can bind that same port.
        probe.Start();
        var port = ((IPEndPoint) probe.LocalEndpoint).Port;
        probe.Stop();
        _url = $"http://127.0.0.1:{port}/";
        // HttpListener prefixes must end with a slash, and the same string serves as the base for
        // every request path the tests build.
        _http.Prefixes.Add(_url);
        _http.Start();
        // The PNG is encoded once into memory, and each request is served a fresh array from it.
        var png = new MemoryStream();
        using (var image = new Image<Rgba32>(4, 4, new Rgba32(255, 0, 0)))
            image.SaveAsPng(png);
        Task.Run(async () =>
        {
            // The loop keeps accepting requests until Dispose closes the listener.
            while (_http.IsListening)
            {
                var ctx = await _http.GetContextAsync();
                try
                {
                    var body = ctx.Request.Url!.AbsolutePath switch
                    {
                        "/red.png" or "/cut.png" => png.ToArray(),
                        "/big.png" => new byte[8 * 1024 * 1024 + 1],
                        _ => "not an image"u8.ToArray(),
                    };
                    // For cut.png the declared length is the full PNG, but only eight bytes are
                    // written before Abort. The client therefore sees a truncated body, which the
                    // test expects to end in download-failed.
                    ctx.Response.ContentLength64 = body.Length;
                    if (ctx.Request.Url.AbsolutePath == "/cut.png")
                    {
                        await ctx.Response.OutputStream.WriteAsync(body.AsMemory(0, 8));
                        ctx.Response.Abort();
                        // The aborted response must not be closed as well, so the loop moves
                        // straight to the next request.
                        continue;
                    }

                    await ctx.Response.OutputStream.WriteAsync(body);
                    ctx.Response.Close();
                }
                catch (Exception)
                {
                    // The client stopped reading.
                }
            }
        });
    }

    public void Dispose()
    {
        // The listener is closed before the server, which ends the serving loop first.
        _http.Close();
        _server.Shutdown();
    }

    private EntityManager Ents => _server.Entities;
    /// <summary>
    /// Both managers are cast to their concrete types to reach the members the tests call: Connect,
    /// JoinGame, Sent and Entries.
    /// </summary>
    private PlayerManager Players => (PlayerManager) _server.Dependencies.Resolve<IPlayerManager>();
    private AdminLogManager Logs => (AdminLogManager) _server.Dependencies.Resolve<IAdminLogManager>();

    private EntityUid Spawn(string proto) => Ents.SpawnEntity(proto, new MapCoordinates(Vector2.Zero, _server.DefaultMap));

    /// <summary>
    /// Runs the command and ticks until the line it ends with. The download runs off the host's thread; what follows
    /// it (the canvas changed, the log, the line) runs in a tick on this thread, never between ticks.
    /// </summary>
    private string Run(string command)
    {
        // Counting the lines beforehand means a result is only accepted once this command has
        // added at least one line.
        var before = _server.Console.Output.Count;
        _server.Console.ExecuteCommand(command);
        // The loop makes at most 200 passes, roughly ten seconds of sleeping; after that it
        // returns whatever the last line is.
        for (var i = 0; i < 200; i++)
        {
            var last = _server.Console.Output[^1].Text;
            // The downloading line is only progress, so the loop keeps ticking until some other
            // line ends the command.
            if (_server.Console.Output.Count > before && !last.StartsWith("cmd-paintloadurl-downloading"))
                return last;
            // The loop takes a snapshot, sleeps 50 ms without ticking, then asserts that both
            // counts are unchanged. This proves the download thread never adds a line or log entry
            // on its own; those effects only appear inside Tick.
            var (lines, logs) = (_server.Console.Output.Count, Logs.Entries.Count);
            Thread.Sleep(50);
            Assert.Equal((lines, logs), (_server.Console.Output.Count, Logs.Entries.Count));
            _server.Tick();
        }

        return _server.Console.Output[^1].Text;
    }

    [Fact]
    public void LoadUrlPaintsTheSurfaceOrNamesWhyNot()
    {
        var canvas = Spawn("PaintCanvas");
        var net = Ents.GetNetEntity(canvas);
        var brush = Spawn("Paintbrush");

        // red.png is 4x4 yet the surface comes out 64x64, so the loaded image is fitted to the
        // surface size.
        Assert.Equal($"cmd-paintloadurl-success (target: {Ents.ToPrettyString(canvas)})", Run($"paintloadurl {net} {_url}red.png"));
        var surface = Ents.GetComponent<PaintSurfaceComponent>(canvas);
        Assert.Equal(new Vector2i(64, 64), surface.Image.Size);
        // Pixels hold palette indices, so each pixel is compared through Palette[p] against the
        // quantized red.
        Assert.All(surface.Image.Pixels, p => Assert.Equal(PaintImage.Quantize(Color.Red), surface.Image.Palette[p]));
        var entry = Assert.Single(Logs.Entries);
        Assert.Equal((LogType.Painting, LogImpact.Medium), (entry.Type, entry.Impact));
        Assert.Contains($"loaded an image from {_url}red.png", entry.Message);

        // Each failure case below ends with its own line, and the final Assert.Single shows that
        // none of them writes a log entry.
        Assert.StartsWith("cmd-paintloadurl-bad-image", Run($"paintloadurl {net} {_url}notes.txt"));
        Assert.Equal("cmd-paintloadurl-download-failed (error: cmd-paintloadurl-too-large)", Run($"paintloadurl {net} {_url}big.png"));
        Assert.StartsWith("cmd-paintloadurl-download-failed", Run($"paintloadurl {net} {_url}cut.png"));
        // A file URL is refused as a bad URL, without any download being attempted.
        Assert.Equal("cmd-paintloadurl-bad-url", Run($"paintloadurl {net} file:///etc/passwd"));
        // The brush is a real entity without a paint surface, and 99999 names no entity at all;
        // both count as bad targets.
        Assert.Equal($"cmd-paintloadurl-bad-target (target: {Ents.GetNetEntity(brush)})", Run($"paintloadurl {Ents.GetNetEntity(brush)} {_url}red.png"));
        Assert.Equal("cmd-paintloadurl-bad-target (target: 99999)", Run($"paintloadurl 99999 {_url}red.png"));
        Assert.Single(Logs.Entries);
    }

    [Fact]
    public void StrokesUndoAndFinishFromTheWindowAreLoggedAndReadBackByAdmins()
    {
        var canvas = Spawn("PaintCanvas");
        var painter = Spawn("MobHuman");
        // These steps leave the session attached to a mob that holds a brush and has the canvas
        // window open, before any message is sent.
        var session = Players.Connect(new NetUserId(Guid.NewGuid()), "painter");
        Players.JoinGame(session);
        Players.SetAttachedEntity(session, painter);
        Assert.True(Ents.System<SharedHandsSystem>().TryPickupAnyHand(painter, Spawn("Paintbrush")));
        Ents.System<SharedUserInterfaceSystem>().OpenUi(canvas, PaintUiKey.Key, painter);
        var surface = Ents.GetComponent<PaintSurfaceComponent>(canvas);

        // Send wraps the message the way a client would and raises it from the session, so it
        // passes through the server's bound-UI routing.
        void Send(BoundUserInterfaceMessage msg)
            => Ents.EventBus.RaiseNetworkEventFromSession(new BoundUIWrapMessage(Ents.GetNetEntity(canvas), msg, PaintUiKey.Key), session);

        // Sequence 7 draws a size-1 square line from (0,0) to (3,0). That covers four pixels,
        // counted as non-zero indices because index 0 is blank. The acknowledgement echoes 7.
        Send(new PaintStrokeMessage(7, Color.Blue, 1, PaintBrushStyle.Square, PaintShape.Line, false, 1, [new Vector2i(0, 0), new Vector2i(3, 0)]));
        Assert.Equal(4, surface.Image.Pixels.Count(p => p != 0));
        Assert.Equal(7, Players.Sent(session).OfType<PaintStrokeAckMessage>().Single().Sequence);
        Assert.Contains("painted 4 pixels", Logs.Entries[^1].Message);

        // Undo takes back the only stroke, returning every pixel to index 0.
        Send(new PaintUndoMessage());
        Assert.All(surface.Image.Pixels, p => Assert.Equal(0, p));

        // Stroke 8 covers (5,5) and (5,6), which is two pixels.
        Send(new PaintStrokeMessage(8, Color.Blue, 1, PaintBrushStyle.Square, PaintShape.Line, false, 2, [new Vector2i(5, 5), new Vector2i(5, 6)]));
        Send(new PaintFinishMessage("  Blue  "));
        Assert.True(surface.Finished);
        // The title is trimmed from "  Blue  ". The artist is "human" rather than the session name
        // "painter".
        Assert.Equal(("Blue", "human"), (surface.Title, surface.Artist));
        // After Finish, stroke 9 changes nothing and the count stays at two pixels.
        Send(new PaintStrokeMessage(9, Color.Blue, 1, PaintBrushStyle.Square, PaintShape.Line, false, 3, [new Vector2i(9, 9), new Vector2i(9, 9)]));
        Assert.Equal(2, surface.Image.Pixels.Count(p => p != 0));

        // An admin with the Logs flag gets the finished painting back by its token: from the round's cache, then,
        // after the round is cleaned up, from the admin log's JSON. Without the flag there is no answer.
        Assert.True(PaintLogToken.TryFind(Logs.Entries[^1].Message, out var token));
        var admin = Players.Connect(new NetUserId(Guid.NewGuid()), "admin");
        Players.JoinGame(admin);
        // Asked sends a request as the given session, then ticks up to 100 times with 20 ms sleeps
        // until that session has two responses. It returns every response sent to the session so
        // far.
        List<PaintLogImageResponseEvent> Asked(ICommonSession who)
        {
            Ents.EventBus.RaiseNetworkEventFromSession(new PaintLogImageRequestEvent(0, token), who);
            for (var i = 0; i < 100 && Players.Sent(who).OfType<PaintLogImageResponseEvent>().Count() < 2; i++)
            {
                Thread.Sleep(20);
                _server.Tick();
            }
            return Players.Sent(who).OfType<PaintLogImageResponseEvent>().ToList();
        }

        // Without admin flags, no response arrives even after all 100 ticks.
        Assert.Empty(Asked(admin));
        _server.Dependencies.Resolve<IAdminManager>().SetAdminFlags(admin, AdminFlags.Logs);
        Assert.Equal(surface.Image.Pixels, Asked(admin).Single().Image.Pixels);
        Ents.System<GameTicker>().RestartRound();
        // Responses build up per session, so after the restart the earlier answer sits at index 0
        // and the new one at index 1. Checking the palette too confirms the colours survive
        // alongside the indices.
        var responses = Asked(admin);
        Assert.Equal(2, responses.Count);
        Assert.Equal(surface.Image.Pixels, responses[1].Image.Pixels);
        Assert.Equal(surface.Image.Palette, responses[1].Image.Palette);
    }
}
