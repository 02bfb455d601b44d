// Stand-in for engine namespaces that content names in using directives but whose types it does not use here.
namespace Robust.Server.Containers { internal static class NamespaceMarker; }
namespace Robust.Server.Physics { internal static class NamespaceMarker; }
namespace Robust.Shared.Map.Components { internal static class NamespaceMarker; }
namespace Robust.Shared.Physics.Components { internal static class NamespaceMarker; }
