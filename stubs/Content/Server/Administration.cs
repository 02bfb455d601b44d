// Stand-in for the base game's admin commands, admin manager and admin logs: Content.Server.Administration (+ .Managers, .Logs).
using Content.Shared.Administration;
using Robust.Shared.Console;
using Robust.Shared.Network;
using Robust.Shared.Player;

namespace Content.Server.Administration
{
    /// <summary>A player may run the command only with these admin flags.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AdminCommandAttribute(AdminFlags flags) : Attribute
    {
        public AdminFlags Flags { get; } = flags;
    }
}

namespace Content.Server.Administration.Managers
{
    public interface IAdminManager
    {
        bool HasAdminFlag(ICommonSession player, AdminFlags flag);
        void SetAdminFlags(ICommonSession player, AdminFlags flags);
    }

    /// <summary>Keeps each player's admin flags in memory and checks commands against them.</summary>
    public sealed class AdminManager : IAdminManager, IConGroupControllerImplementation
    {
        private readonly Dictionary<NetUserId, AdminFlags> _flags = new();

        public bool HasAdminFlag(ICommonSession player, AdminFlags flag)
            => _flags.TryGetValue(player.UserId, out var flags) && (flags & flag) == flag;

        public void SetAdminFlags(ICommonSession player, AdminFlags flags) => _flags[player.UserId] = flags;

        public bool CanCommand(ICommonSession session, IConsoleCommand command)
        {
            var attr = command.GetType().GetCustomAttributes(typeof(AdminCommandAttribute), true).FirstOrDefault() as AdminCommandAttribute;
            return attr != null && HasAdminFlag(session, attr.Flags);
        }
    }
}

namespace Content.Server.Administration.Logs
{
    using System.Text.Json;
    using Content.Server.GameTicking;
    using Content.Shared.Administration.Logs;
    using Content.Shared.Database;

    /// <summary>What admin log entries to read back: a round (the current one when null), types, text in the message, how many.</summary>
    public sealed class LogFilter
    {
        public int? Round;
        public List<LogType>? Types;
        public string? Search;
        public int? Limit;
    }

    public interface IAdminLogManager : ISharedAdminLogManager
    {
        /// <summary>The matching entries, newest first, each as its JSON document (the message and its values).</summary>
        IAsyncEnumerable<JsonDocument> AllJson(LogFilter? filter = null, List<JsonDocument>? list = null);
    }

    /// <summary>An admin log entry as it was stored.</summary>
    public sealed record AdminLogEntry(int Round, LogType Type, LogImpact Impact, DateTime Date, string Message, string Json);

    /// <summary>Keeps the admin log in memory, each entry's values as JSON, searchable by round, type and text; logs each message.</summary>
    public sealed class AdminLogManager : IAdminLogManager
    {
        [Dependency] private readonly IEntitySystemManager _systems = default!;
        [Dependency] private readonly ILogManager _log = default!;

        public readonly List<AdminLogEntry> Entries = new();

        public bool Enabled { get; set; } = true;

        private int CurrentRound => _systems.TryGetEntitySystem<GameTicker>(out var ticker) ? ticker.RoundId : 0;

        public void Add(LogType type, ref LogStringHandler handler) => Add(type, LogImpact.Medium, ref handler);

        public void Add(LogType type, LogImpact impact, ref LogStringHandler handler)
        {
            var message = handler.ToStringAndClear();
            var values = handler.Values.ToDictionary(v => v.Key, v => v.Value is string or int or float or double or bool or null ? v.Value : v.Value.ToString());
            values["message"] = message;
            lock (Entries)
                Entries.Add(new AdminLogEntry(CurrentRound, type, impact, DateTime.UtcNow, message, JsonSerializer.Serialize(values)));
            _log.GetSawmill("adminlogs").Info($"{type} {impact}: {message}");
        }

        public async IAsyncEnumerable<JsonDocument> AllJson(LogFilter? filter = null, List<JsonDocument>? list = null)
        {
            var round = filter?.Round ?? CurrentRound;
            List<AdminLogEntry> found;
            lock (Entries)
            {
                found = Entries.Where(e => e.Round == round
                                           && (filter?.Types == null || filter.Types.Contains(e.Type))
                                           && (filter?.Search == null || e.Message.Contains(filter.Search, StringComparison.OrdinalIgnoreCase)))
                    .Reverse().Take(filter?.Limit ?? int.MaxValue).ToList();
            }

            foreach (var entry in found)
            {
                await Task.Yield();
                yield return JsonDocument.Parse(entry.Json);
            }
        }
    }
}
