// Stand-in for base-game server namespaces that content imports and uses nothing from: Content.Server.Lightning, .Popups.
namespace Content.Server.Lightning { internal static class NamespaceMarker; }
namespace Content.Server.Popups { internal static class NamespaceMarker; }
