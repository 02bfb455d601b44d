// Stand-in for the base game's admin commands and admin manager: Content.Server.Administration.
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
