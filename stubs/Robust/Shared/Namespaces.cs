// Stand-in for engine namespaces that content names in using directives but whose types it does not use here.
namespace Robust.Server.Containers { internal static class NamespaceMarker; }
namespace Robust.Server.Physics { internal static class NamespaceMarker; }
namespace Robust.Shared.Asynchronous { internal static class NamespaceMarker; }
namespace Robust.Shared.Collections { internal static class NamespaceMarker; }
namespace Robust.Shared.ComponentTrees { internal static class NamespaceMarker; }
namespace Robust.Shared.EntitySerialization { internal static class NamespaceMarker; }
namespace Robust.Shared.EntitySerialization.Systems { internal static class NamespaceMarker; }
namespace Robust.Shared.IoC.Exceptions { internal static class NamespaceMarker; }
namespace Robust.Shared.Map.Components { internal static class NamespaceMarker; }
namespace Robust.Shared.Physics.Components { internal static class NamespaceMarker; }
namespace Robust.Shared.Reflection { internal static class NamespaceMarker; }
namespace Robust.Shared.Toolshed { internal static class NamespaceMarker; }
namespace Robust.Shared.Serialization.Manager.Result { internal static class NamespaceMarker; }
namespace Robust.Shared.Serialization.TypeSerializers.Implementations { internal static class NamespaceMarker; }
namespace Robust.Shared.Threading { internal static class NamespaceMarker; }
