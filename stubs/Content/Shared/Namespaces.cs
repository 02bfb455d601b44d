// Stand-in for base-game namespaces that content imports and uses nothing from: Content.Shared.Research.Prototypes, .Effects, .Audio, .Actions.Components, .Localizations, .StationEvents.Components.
namespace Content.Shared.Research.Prototypes { internal static class NamespaceMarker; }
namespace Content.Shared.Effects { internal static class NamespaceMarker; }
namespace Content.Shared.Audio { internal static class NamespaceMarker; }
namespace Content.Shared.Actions.Components { internal static class NamespaceMarker; }
namespace Content.Shared.Localizations { internal static class NamespaceMarker; }
namespace Content.Shared.StationEvents.Components { internal static class NamespaceMarker; }
