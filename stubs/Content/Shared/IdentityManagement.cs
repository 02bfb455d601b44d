// Stand-in for the base game's identity names: Content.Shared.IdentityManagement (named in using directives only).
namespace Content.Shared.IdentityManagement
{
    internal static class NamespaceMarker;
}
