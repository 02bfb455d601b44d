/*
 * Boots the game server on the calling thread and drives it. Start registers engine and content
 * services, loads cvars and command-line overrides, lets content register services in PreInit, and
 * builds the dependency graph. It then loads components, prototypes, the database, systems and
 * commands before creating a map and starting the round. Run starts a background thread that
 * queues console lines, while the host thread ticks and executes those lines inside Tick. Awaits
 * begun on the host thread post their continuations to Context, which Tick runs, so Start, Run and
 * Shutdown belong on one thread.
 */
using System.Collections.Concurrent;
using System.Reflection;
using Content.Server.Administration.Logs;
using Content.Server.Administration.Managers;
using Content.Server.Chat.Managers;
using Content.Server.GameTicking;
using Content.Server.Database;
using Content.Server.Maps;
using Content.Shared.Maps;
using Content.Server.Players.PlayTimeTracking;
using Content.Shared.Administration.Logs;
using Content.Velrivo.Server.Achievements;
using Content.Velrivo.Server.Redial;
using Robust.Server.Player;
using Robust.Shared.Configuration;
using Robust.Shared.Console;
using Robust.Shared.ContentPack;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Localization;
using Robust.Shared.Log;
using Robust.Shared.Map;
using Robust.Shared.Network;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Timing;

namespace Content.Host;

/// <summary>
/// The server: boots the engine with the content assembly, runs the tick loop and the console.
/// The program and the tests start it the same way, through <see cref="Boot"/>.
/// </summary>
public sealed class ServerHost
{
    public DependencyCollection Dependencies { get; private set; } = default!;
    public ModLoader Mods { get; } = new();
    public EntitySystemManager Systems { get; private set; } = default!;
    public EntityManager Entities { get; private set; } = default!;
    public ConsoleHost Console { get; private set; } = default!;
    public IPrototypeManager Prototypes { get; private set; } = default!;
    public GameTiming Timing { get; private set; } = default!;
    public MapId DefaultMap { get; private set; }
    public bool Running { get; private set; }

    /// <summary>The host thread's context: awaits started on it resume in <see cref="Tick"/>.</summary>
    public TickSynchronizationContext Context { get; } = new();

    /// <summary>
    /// Filled by the reader thread and drained by the host thread in Tick, hence a concurrent
    /// queue.
    /// </summary>
    private readonly ConcurrentQueue<string> _input = new();
    private ISawmill _log = default!;
    /// <summary>
    /// Holds the context that was current before Start, which Shutdown restores.
    /// </summary>
    private SynchronizationContext? _previousContext;
    private PlayTimeTrackingManager _playTime = default!;

    /// <summary>The assemblies that hold game code: the engine's own and the content's.</summary>
    public static readonly Assembly[] Assemblies =
    [
        typeof(IEntityManager).Assembly,
        typeof(Content.Omu.Shared.Entry.EntryPoint).Assembly,
        typeof(IServerDbManager).Assembly,
    ];

    /// <summary>Reads <c>--cvar name=value</c> pairs from the command line.</summary>
    public static ServerHost Boot(string[] args)
    {
        var host = new ServerHost();
        host.Start(args);
        return host;
    }

    private void Start(string[] args)
    {
        // The context is swapped in before anything else, so awaits started during Start already
        // resume in Tick.
        _previousContext = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(Context);
        Dependencies = IoCManager.InitThread();
        RegisterEngine();
        RegisterContent();

        // The concrete ConfigurationManager is needed to load cvar definitions and to override
        // defaults.
        var config = (ConfigurationManager) Dependencies.Resolve<IConfigurationManager>();
        foreach (var assembly in Assemblies)
            config.LoadCVarsFromAssembly(assembly);
        // Scans for --cvar followed by name=value: args [--cvar, database.engine=sqlite] set
        // database.engine to sqlite. Split keeps everything after the first '=', so a=b=c sets a
        // to b=c. A value with no '=' and a trailing --cvar are ignored. Overrides come after the
        // cvars are loaded from every assembly.
        for (var i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--cvar" && args[i + 1].Split('=', 2) is [var name, var value])
                config.OverrideDefault(name, value);
        }

        _log = Dependencies.Resolve<ILogManager>().GetSawmill("host");

        // Content registers its own services in PreInit, before the graph is built.
        foreach (var assembly in Assemblies.Skip(1))
            Mods.LoadGameAssembly(assembly);
        // PreInit must broadcast before BuildGraph, or the services content registers there would
        // be missing from the graph.
        Mods.BroadcastRunLevel(ModRunLevel.PreInit);
        Dependencies.BuildGraph();

        var factory = Dependencies.Resolve<IComponentFactory>();
        // Every component type is registered before prototypes load, so the factory knows the
        // component names they use.
        foreach (var assembly in Assemblies)
            factory.RegisterTypes(assembly);

        Prototypes = Dependencies.Resolve<IPrototypeManager>();
        Prototypes.Initialize(Assemblies);
        Prototypes.LoadDirectory(FindResources("Prototypes"));
        var tiles = Dependencies.Resolve<ITileDefinitionManager>();
        // Tiles come from the loaded prototypes, so this step needs LoadDirectory to have run
        // first.
        foreach (var tile in Prototypes.EnumeratePrototypes<ContentTileDefinition>())
            tiles.Register(tile);

        Mods.BroadcastRunLevel(ModRunLevel.Init);

        // The database is ready before systems read from it.
        Dependencies.Resolve<IServerDbManager>().Init();

        Entities = (EntityManager) Dependencies.Resolve<IEntityManager>();
        Systems = (EntitySystemManager) Dependencies.Resolve<IEntitySystemManager>();
        Systems.Initialize(Assemblies, Dependencies);

        Console = (ConsoleHost) Dependencies.Resolve<IConsoleHost>();
        // Because of the cast with as, GroupController stays null if the admin manager does not
        // implement the controller interface.
        Console.GroupController = Dependencies.Resolve<IAdminManager>() as IConGroupControllerImplementation;
        // Skip(1) leaves out the engine assembly, so only content commands are loaded here; the
        // engine assembly must stay first in Assemblies.
        foreach (var assembly in Assemblies.Skip(1))
            Console.LoadCommands(assembly, Dependencies);
        // quit only clears Running: the current tick finishes, lines still queued stay unexecuted,
        // and Run keeps ticking while Context is busy.
        Console.RegisterCommand("quit", "Stops the server.", "quit", (_, _, _) => Running = false);

        Mods.BroadcastRunLevel(ModRunLevel.PostInit);

        // Player-status handling starts only here, after systems and mods are initialized.
        Dependencies.Resolve<UserDbDataManager>().Initialize();

        Entities.System<SharedMapSystem>().CreateMap(out var mapId);
        DefaultMap = mapId;
        Console.DefaultMap = mapId;

        // The round starts with the server, with the rules of the preset that game.defaultpreset names, on the game map
        // that game.map names.
        var ticker = Entities.System<GameTicker>();
        ticker.StartRound();
        // Timing and the play-time manager are kept for Tick, which uses them on every tick.
        Timing = (GameTiming) Dependencies.Resolve<IGameTiming>();
        _playTime = Dependencies.Resolve<PlayTimeTrackingManager>();
        // Run loops only while Running or Context.Busy is true, so Start must end with Running
        // set.
        Running = true;

        _log.Info($"Loaded {Mods.EntryPoints.Count} entry points: {string.Join(", ", Mods.EntryPoints.Select(e => e.GetType().FullName))}");
        _log.Info($"Created {Systems.AllSystems.Count} systems: {string.Join(", ", Systems.AllSystems.Select(s => s.GetType().Name).Order())}");
        var kinds = Prototypes.GetPrototypeKinds().Select(k => $"{k} {Prototypes.EnumeratePrototypes(Prototypes.GetKindType(k)).Count()}");
        _log.Info($"Loaded prototypes: {string.Join(", ", kinds)}");
        _log.Info($"Registered {Console.AvailableCommands.Count} commands: {string.Join(", ", Console.AvailableCommands.Keys.Order())}");
        _log.Info($"Default map {DefaultMap} ready; round started with preset '{ticker.CurrentPreset?.ID}' on game map '{Dependencies.Resolve<IGameMapManager>().GetSelectedMap()?.ID}'; ticking at {Timing.TickRate} per second.");
    }

    private void RegisterEngine()
    {
        // Config and logging are wanted before the graph is built.
        IoCManager.RegisterInstance<ILogManager>(new LogManager());
        IoCManager.RegisterInstance<IConfigurationManager>(new ConfigurationManager());
        IoCManager.Register<IGameTiming, GameTiming>();
        IoCManager.Register<IRobustRandom, RobustRandom>();
        IoCManager.Register<ILocalizationManager, LocalizationManager>();
        IoCManager.Register<INetManager, ServerNetManager>();
        IoCManager.Register<IComponentFactory, ComponentFactory>();
        IoCManager.Register<ISerializationManager, SerializationManager>();
        IoCManager.Register<IPrototypeManager, PrototypeManager>();
        IoCManager.Register<IEntityManager, EntityManager>();
        IoCManager.Register<IEntitySystemManager, EntitySystemManager>();
        IoCManager.Register<ITileDefinitionManager, TileDefinitionManager>();
        IoCManager.Register<IMapManager, MapManager>();
        IoCManager.Register<IConsoleHost, ConsoleHost>();
        IoCManager.Register<IPlayerManager, PlayerManager>();
        IoCManager.Register<ISharedPlayerManager, PlayerManager>();
        IoCManager.Register<INetworkOutbox, PlayerManager>();
        IoCManager.Register<IHttpClientHolder, HttpClientHolder>();
    }

    /// <summary>The base game's and the forks' server managers.</summary>
    private void RegisterContent()
    {
        IoCManager.Register<IAdminManager, AdminManager>();
        IoCManager.Register<IServerDbManager, ServerDbManager>();
        IoCManager.Register<UserDbDataManager>();
        IoCManager.Register<IGameMapManager, GameMapManager>();
        IoCManager.Register<AchievementManager>();
        IoCManager.Register<IAdminLogManager, AdminLogManager>();
        IoCManager.Register<PlayTimeTrackingManager>();
        IoCManager.Register<RedialManager>();
        IoCManager.Register<IChatManager, ChatManager>();
        IoCManager.Register<ISharedAdminLogManager, AdminLogManager>();
    }

    /// <summary>Resources/ is found from the program's folder upwards, or from the working folder.</summary>
    public static string FindResources(string sub)
    {
        // Looks upward from the program's folder first, then upward from the working folder: from
        // a/b/c it tries a/b/c/Resources/sub, a/b/Resources/sub, a/Resources/sub, then the root.
        foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                var path = Path.Combine(dir.FullName, "Resources", sub);
                if (Directory.Exists(path))
                    return path;
            }
        }

        throw new DirectoryNotFoundException($"Resources/{sub} not found above {AppContext.BaseDirectory}");
    }

    /// <summary>One tick: what awaits resume with runs, time advances, play time grows, systems update, queued deletions happen, typed commands run.</summary>
    public void Tick()
    {
        // Continuations posted since the last tick run first, so awaits resume before this tick's
        // own work.
        Context.RunPosted();
        Timing.AdvanceTick();
        // Play time grows by one fixed TickPeriod per tick, not by the real time elapsed.
        _playTime.Update(Timing.TickPeriod);
        Mods.BroadcastUpdate(ModUpdateLevel.PreEngine, Timing.FrameTime);
        Systems.TickUpdate(Timing.FrameTime);
        Mods.BroadcastUpdate(ModUpdateLevel.PostEngine, Timing.FrameTime);
        // Deletions queued during either update are culled only after PostEngine.
        Entities.CullDeletionQueue();
        // The Running check keeps a quit command from letting further lines run in the same tick.
        while (Running && _input.TryDequeue(out var line))
            Console.ExecuteCommand(line);
    }

    /// <summary>
    /// Ticks 30 times a second, reading console commands from the input until quit or its end; then it ticks on while
    /// a command or handler still awaits (a download: at most its timeout).
    /// </summary>
    public void Run(TextReader input)
    {
        // Set by the reader thread once input ends; the host thread only reads it.
        var ended = false;
        var reader = new Thread(() =>
        {
            while (input.ReadLine() is { } line)
                _input.Enqueue(line);
            ended = true;
        }) { IsBackground = true };
        reader.Start();

        var clock = System.Diagnostics.Stopwatch.StartNew();
        // After quit the loop keeps ticking while Context is busy, so a pending await can finish.
        while (Running || Context.Busy)
        {
            // ended is read before Tick. It turns true only after the last line is queued, so if
            // it was true here, this Tick drained every line, and an empty queue afterwards means
            // the input is used up.
            var inputDone = ended;
            Tick();
            // End of input stops the server even while Running is true, once the queue is empty
            // and nothing awaits.
            if (inputDone && _input.IsEmpty && !Context.Busy)
                break;
            // Sleeps until the stopwatch reaches the current tick's time less one period: with
            // CurTime 1000 ms, a 33 ms period and 950 ms elapsed, it sleeps 17 ms. When the loop
            // is behind, it does not sleep, so ticks run back to back until they catch up.
            var wait = Timing.CurTime - Timing.TickPeriod - clock.Elapsed;
            if (wait > TimeSpan.Zero)
                Thread.Sleep(wait);
        }

        Shutdown();
    }

    public void Shutdown()
    {
        Running = false;
        Mods.Shutdown();
        Systems.Shutdown();
        // Restores the earlier context only on a thread where Context is still current.
        if (SynchronizationContext.Current == Context)
            SynchronizationContext.SetSynchronizationContext(_previousContext);
        _log.Info("Server stopped.");
    }
}
