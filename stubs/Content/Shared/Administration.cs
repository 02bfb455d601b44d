// Stand-in for the base game's admin flags and admin log interface: Content.Shared.Administration.
namespace Content.Shared.Administration
{
    [Flags]
    public enum AdminFlags : uint
    {
        None = 0,
        Logs = 1 << 0,
        Fun = 1 << 1,
        Host = 1u << 31,
    }
}

namespace Content.Shared.Administration.Logs
{
    using Content.Shared.Database;

    public interface ISharedAdminLogManager
    {
        void Add(LogType type, LogImpact impact, string message);
        void Add(LogType type, string message);
    }
}
