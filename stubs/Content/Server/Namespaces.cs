// Stand-in for base-game server namespaces that content names in using directives but whose types it does not use here: Content.Server.EUI, .Atmos.Components, .Lightning.
namespace Content.Server.EUI { internal static class NamespaceMarker; }
namespace Content.Server.Atmos.Components { internal static class NamespaceMarker; }
namespace Content.Server.Lightning { internal static class NamespaceMarker; }
