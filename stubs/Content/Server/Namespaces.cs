// Stand-in for base-game server namespaces that content imports and uses nothing from: Content.Server.Lightning.
namespace Content.Server.Lightning { internal static class NamespaceMarker; }
