// Stand-in for base-game server namespaces that content names in using directives but whose types it does not use here: Content.Server.EUI, Content.Server.Atmos.Components, Content.Server.Lightning, Content.Server.Atmos.EntitySystems, Content.Server.Atmos.Rotting, Content.Server.Audio, Content.Server.Construction.Components, Content.Server.Emoting.Systems, Content.Server.Forensics, Content.Server.Zombies, Content.Server.Popups.
namespace Content.Server.EUI { internal static class NamespaceMarker; }
namespace Content.Server.Atmos.Components { internal static class NamespaceMarker; }
namespace Content.Server.Lightning { internal static class NamespaceMarker; }
namespace Content.Server.Atmos.EntitySystems { internal static class NamespaceMarker; }
namespace Content.Server.Atmos.Rotting { internal static class NamespaceMarker; }
namespace Content.Server.Audio { internal static class NamespaceMarker; }
namespace Content.Server.Construction.Components { internal static class NamespaceMarker; }
namespace Content.Server.Emoting.Systems { internal static class NamespaceMarker; }
namespace Content.Server.Forensics { internal static class NamespaceMarker; }
namespace Content.Server.Zombies { internal static class NamespaceMarker; }
namespace Content.Server.Popups { internal static class NamespaceMarker; }
