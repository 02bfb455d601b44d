// Stand-in for the engine's logging: Robust.Shared.Log.
namespace Robust.Shared.Log;

/// <summary>
/// Only four levels; the engine's LogLevel also has Verbose, below Debug, and Fatal, above Error.
/// </summary>
public enum LogLevel
{
    Debug,
    Info,
    Warning,
    Error
}

public interface ISawmill
{
    string Name { get; }
    LogLevel? Level { get; set; }
    void Log(LogLevel level, string message);
    void Debug(string message);
    void Info(string message);
    void Warning(string message);
    void Error(string message);
}

public interface ILogManager
{
    ISawmill RootSawmill { get; }
    ISawmill GetSawmill(string name);
}

public sealed class LogManager : ILogManager
{
    private readonly Dictionary<string, Sawmill> _sawmills = new();

    /// <summary>Lowest level written to the console.</summary>
    public LogLevel MinimumLevel = LogLevel.Info;

    public ISawmill RootSawmill => GetSawmill("root");

    public ISawmill GetSawmill(string name)
    {
        lock (_sawmills)
        {
            if (!_sawmills.TryGetValue(name, out var sawmill))
                _sawmills[name] = sawmill = new Sawmill(this, name);
            return sawmill;
        }
    }

    private sealed class Sawmill(LogManager manager, string name) : ISawmill
    {
        public string Name => name;
        public LogLevel? Level { get; set; }

        public void Log(LogLevel level, string message)
        {
            // A sawmill with no Level of its own falls straight back to MinimumLevel; unlike the
            // engine, a dotted name such as "a.b" does not take the level of the sawmill "a".
            if (level < (Level ?? manager.MinimumLevel))
                return;
            var line = $"[{level.ToString().ToUpperInvariant()}] {name}: {message}";
            if (level >= LogLevel.Error)
                System.Console.Error.WriteLine(line);
            else
                System.Console.WriteLine(line);
        }

        public void Debug(string message) => Log(LogLevel.Debug, message);
        public void Info(string message) => Log(LogLevel.Info, message);
        public void Warning(string message) => Log(LogLevel.Warning, message);
        public void Error(string message) => Log(LogLevel.Error, message);
    }
}

public static class Logger
{
    private static readonly LogManager Fallback = new();

    public static ISawmill GetSawmill(string name)
    {
        return IoC.IoCManager.Instance.TryResolveType(typeof(ILogManager), out var manager)
            ? ((ILogManager) manager!).GetSawmill(name)
            : Fallback.GetSawmill(name);
    }

    public static void Info(string message) => GetSawmill("root").Info(message);
    public static void Warning(string message) => GetSawmill("root").Warning(message);
    public static void Error(string message) => GetSawmill("root").Error(message);
}
