// Stand-in for the engine's console: Robust.Shared.Console. Commands run from the server's standard input or a player's shell.
using System.Globalization;
using System.Numerics;
using System.Reflection;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Localization;
using Robust.Shared.Map;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;

namespace Robust.Shared.Console;

public interface IConsoleShell
{
    IConsoleHost ConsoleHost { get; }
    bool IsServer { get; }
    ICommonSession? Player { get; }
    void ExecuteCommand(string command);
    void WriteLine(string text);
    void WriteError(string text);
    void WriteMarkup(string markup);
}

public interface IConsoleCommand
{
    string Command { get; }
    string Description { get; }
    string Help { get; }
    void Execute(IConsoleShell shell, string argStr, string[] args);
    CompletionResult GetCompletion(IConsoleShell shell, string[] args) => CompletionResult.Empty;
}

public sealed record CompletionOption(string Value, string? Hint = null);

public sealed record CompletionResult(CompletionOption[] Options, string? Hint)
{
    public static readonly CompletionResult Empty = new([], null);
    public static CompletionResult FromHint(string hint) => new([], hint);
    public static CompletionResult FromHintOptions(IEnumerable<string> options, string? hint) => new(options.Select(o => new CompletionOption(o)).ToArray(), hint);
}

public abstract class LocalizedCommands : IConsoleCommand
{
    public abstract string Command { get; }
    public virtual string Description => Loc.GetString($"cmd-{Command}-desc");
    public virtual string Help => Loc.GetString($"cmd-{Command}-help", ("command", Command));
    public abstract void Execute(IConsoleShell shell, string argStr, string[] args);
    public virtual CompletionResult GetCompletion(IConsoleShell shell, string[] args) => CompletionResult.Empty;
}

public abstract class LocalizedEntityCommands : LocalizedCommands
{
    [Dependency] protected readonly IEntityManager EntityManager = default!;
}

/// <summary>Decides what a player may run; the content's admin manager supplies it.</summary>
public interface IConGroupControllerImplementation
{
    bool CanCommand(ICommonSession session, IConsoleCommand command);
}

public interface IConsoleHost
{
    IReadOnlyDictionary<string, IConsoleCommand> AvailableCommands { get; }
    IConsoleShell LocalShell { get; }
    IConGroupControllerImplementation? GroupController { get; set; }
    void RegisterCommand(IConsoleCommand command);
    void RegisterCommand(string command, string description, string help, Action<IConsoleShell, string, string[]> callback);
    void ExecuteCommand(string command);
    void ExecuteCommand(ICommonSession? session, string command);
    IConsoleShell GetSessionShell(ICommonSession session);
}

public sealed class ConsoleHost : IConsoleHost
{
    [Dependency] private readonly IEntityManager _entities = default!;
    [Dependency] private readonly IPrototypeManager _prototypes = default!;

    private readonly Dictionary<string, IConsoleCommand> _commands = new();

    public IReadOnlyDictionary<string, IConsoleCommand> AvailableCommands => _commands;
    public IConsoleShell LocalShell { get; }
    public IConGroupControllerImplementation? GroupController { get; set; }

    /// <summary>The map the server made at its start, where <c>spawn</c> puts what it spawns.</summary>
    public MapId DefaultMap { get; set; }

    /// <summary>Every line written to any shell, for whoever needs to read back what a command said.</summary>
    public readonly List<(ICommonSession? Session, string Text)> Output = new();

    public ConsoleHost()
    {
        LocalShell = new Shell(this, null);
        RegisterCommand("help", "Shows the help of a command.", "help <command>", (shell, _, args) =>
        {
            if (args.Length == 1 && _commands.TryGetValue(args[0], out var cmd))
                shell.WriteLine($"{cmd.Command}: {cmd.Description}\n{cmd.Help}");
            else
                shell.WriteLine("help <command>; 'list' names the commands.");
        });
        RegisterCommand("list", "Lists the commands.", "list", (shell, _, _) =>
        {
            foreach (var name in _commands.Keys.Order())
                shell.WriteLine(name);
        });
        RegisterCommand("spawn", "Spawns an entity on the default map and prints its network id.", "spawn <prototype> [x y]", (shell, _, args) =>
        {
            var position = Vector2.Zero;
            if (args.Length is not (1 or 3)
                || args.Length == 3 && !(float.TryParse(args[1], CultureInfo.InvariantCulture, out position.X)
                                         && float.TryParse(args[2], CultureInfo.InvariantCulture, out position.Y)))
            {
                shell.WriteError("spawn <prototype> [x y]");
                return;
            }

            if (!_prototypes.HasIndex<EntityPrototype>(args[0]))
            {
                shell.WriteError($"No entity prototype '{args[0]}'.");
                return;
            }

            var uid = _entities.SpawnEntity(args[0], new MapCoordinates(position, DefaultMap));
            shell.WriteLine(_entities.GetNetEntity(uid).ToString());
        });
    }

    /// <summary>Creates, injects and registers every concrete command of the assembly.</summary>
    public void LoadCommands(Assembly assembly, DependencyCollection dependencies)
    {
        foreach (var type in assembly.GetTypes().Where(t => !t.IsAbstract && typeof(IConsoleCommand).IsAssignableFrom(t)))
        {
            var command = (IConsoleCommand) Activator.CreateInstance(type, true)!;
            dependencies.Inject(command);
            RegisterCommand(command);
        }
    }

    public void RegisterCommand(IConsoleCommand command)
    {
        if (!_commands.TryAdd(command.Command, command))
            throw new InvalidOperationException($"Command {command.Command} is registered twice.");
    }

    public void RegisterCommand(string command, string description, string help, Action<IConsoleShell, string, string[]> callback)
        => RegisterCommand(new DelegateCommand(command, description, help, callback));

    public void ExecuteCommand(string command) => Execute(LocalShell, command);

    public void ExecuteCommand(ICommonSession? session, string command)
        => Execute(session == null ? LocalShell : GetSessionShell(session), command);

    public IConsoleShell GetSessionShell(ICommonSession session) => new Shell(this, session);

    private void Execute(IConsoleShell shell, string line)
    {
        var args = Tokenize(line);
        if (args.Count == 0)
            return;
        var name = args[0];
        if (!_commands.TryGetValue(name, out var command))
        {
            shell.WriteError($"Unknown command: '{name}'");
            return;
        }

        // The server's own console has every permission; a player needs the group controller's leave.
        if (shell.Player is { } player && GroupController?.CanCommand(player, command) != true)
        {
            shell.WriteError($"You do not have permission to execute '{name}'.");
            return;
        }

        var argStr = line.TrimStart()[name.Length..].TrimStart();
        try
        {
            command.Execute(shell, argStr, args.Skip(1).ToArray());
        }
        catch (Exception e)
        {
            shell.WriteError($"Error in command '{name}': {e}");
        }
    }

    /// <summary>Splits on whitespace; double quotes keep spaces, a backslash escapes the next character.</summary>
    public static List<string> Tokenize(string line)
    {
        var result = new List<string>();
        var current = new System.Text.StringBuilder();
        var quoted = false;
        var any = false;
        for (var i = 0; i < line.Length; i++)
        {
            var c = line[i];
            if (c == '\\' && i + 1 < line.Length)
            {
                current.Append(line[++i]);
                any = true;
            }
            else if (c == '"')
            {
                quoted = !quoted;
                any = true;
            }
            else if (char.IsWhiteSpace(c) && !quoted)
            {
                if (any)
                    result.Add(current.ToString());
                current.Clear();
                any = false;
            }
            else
            {
                current.Append(c);
                any = true;
            }
        }

        if (any)
            result.Add(current.ToString());
        return result;
    }

    private sealed class Shell(ConsoleHost host, ICommonSession? player) : IConsoleShell
    {
        public IConsoleHost ConsoleHost => host;
        public bool IsServer => player == null;
        public ICommonSession? Player => player;
        public void ExecuteCommand(string command) => host.Execute(this, command);

        /// <summary>
        /// A player's shell only adds the line to Output, and nothing reaches that player's client,
        /// unlike the engine, which sends the text to the player's console.
        /// </summary>
        public void WriteLine(string text)
        {
            host.Output.Add((player, text));
            if (player == null)
                System.Console.WriteLine(text);
        }

        public void WriteError(string text)
        {
            host.Output.Add((player, text));
            if (player == null)
                System.Console.Error.WriteLine(text);
        }

        /// <summary>
        /// The markup text is written as a plain line, unparsed, unlike the engine, which turns it
        /// into formatted text.
        /// </summary>
        public void WriteMarkup(string markup) => WriteLine(markup);
    }

    private sealed class DelegateCommand(string command, string description, string help, Action<IConsoleShell, string, string[]> callback) : IConsoleCommand
    {
        public string Command => command;
        public string Description => description;
        public string Help => help;
        public void Execute(IConsoleShell shell, string argStr, string[] args) => callback(shell, argStr, args);
    }
}
