// Stand-in for the base game's admin commands, admin manager and admin logs: Content.Server.Administration.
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
    using Content.Shared.Administration.Logs;
    using Content.Shared.Database;

    public interface IAdminLogManager : ISharedAdminLogManager;

    public sealed record AdminLog(LogType Type, LogImpact Impact, string Message);

    /// <summary>Keeps the round's admin logs in memory, in order, and writes them to the log.</summary>
    public sealed class AdminLogManager : IAdminLogManager
    {
        [Dependency] private readonly ILogManager _log = default!;

        public readonly List<AdminLog> Logs = new();

        public void Add(LogType type, LogImpact impact, string message)
        {
            Logs.Add(new AdminLog(type, impact, message));
            _log.GetSawmill("admin.logs").Info($"{type} {impact}: {message}");
        }

        public void Add(LogType type, string message) => Add(type, LogImpact.Medium, message);
    }
}
