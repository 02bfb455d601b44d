// Stand-in for the base game's timing helpers: Content.Shared.Timing (named in using directives only).
namespace Content.Shared.Timing
{
    internal static class NamespaceMarker;
}
