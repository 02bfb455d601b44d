// Stand-in for the base game's server shuttles: Content.Server.Shuttles.Components (named in using directives only).
namespace Content.Server.Shuttles.Components
{
    internal static class NamespaceMarker;
}
