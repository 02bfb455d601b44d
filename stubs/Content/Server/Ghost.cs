// Stand-in for the base game's server ghosts: Content.Server.Ghost (named in using directives only).
namespace Content.Server.Ghost
{
    internal static class NamespaceMarker;
}
