// Namespaces that files here import but that hold nothing the files use.
namespace Content.Velrivo.Shared.Changeling.Components.Abilities { internal static class NamespaceMarker; }
namespace Content.Velrivo.Shared.Changeling.Systems { internal static class NamespaceMarker; }
namespace Content.Velrivo.Shared.MartialArts.Datums { internal static class NamespaceMarker; }
