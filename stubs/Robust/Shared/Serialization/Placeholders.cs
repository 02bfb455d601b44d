// Stand-in for namespaces of the engine's serializer that content names in using directives but whose types it does not use here.
namespace Robust.Shared.Serialization.Manager.Definition
{
    internal static class NamespaceMarker;
}

namespace Robust.Shared.Serialization.Markdown.Mapping
{
    internal static class NamespaceMarker;
}

namespace Robust.Shared.Serialization.Markdown.Validation
{
    internal static class NamespaceMarker;
}

namespace Robust.Shared.Serialization.Markdown.Value
{
    internal static class NamespaceMarker;
}
