// Stand-in for the base game's admin flags: Content.Shared.Administration.
namespace Content.Shared.Administration;

[Flags]
public enum AdminFlags : uint
{
    None = 0,
    Logs = 1 << 0,
    Fun = 1 << 1,
    Host = 1u << 31,
}
