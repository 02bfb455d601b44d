// Stand-in for base-game shared namespaces that content names in using directives but whose types it does not use here: Content.Shared.Research.Prototypes, Content.Shared.Effects, Content.Shared.Audio, Content.Shared.Localizations, Content.Shared.StationEvents.Components, Content.Shared.Instruments, Content.Shared.Physics.Controllers, Content.Shared.Construction.Components, Content.Shared.Contraband, Content.Shared.CriminalRecords, Content.Shared.Damage.Events, Content.Shared.Emoting, Content.Shared.Explosion.EntitySystems, Content.Shared.Ghost.Roles.Components, Content.Shared.Prying.Systems, Content.Shared.Revenant.Components, Content.Shared.StatusEffect, Content.Shared.Tiles, Content.Shared.Weapons.Melee.Components, Content.Shared.Weapons.Ranged, Content.Shared.Arcade.
namespace Content.Shared.Research.Prototypes { internal static class NamespaceMarker; }
namespace Content.Shared.Effects { internal static class NamespaceMarker; }
namespace Content.Shared.Audio { internal static class NamespaceMarker; }

namespace Content.Shared.Localizations { internal static class NamespaceMarker; }
namespace Content.Shared.StationEvents.Components { internal static class NamespaceMarker; }
namespace Content.Shared.Instruments { internal static class NamespaceMarker; }
namespace Content.Shared.Physics.Controllers { internal static class NamespaceMarker; }
namespace Content.Shared.Construction.Components { internal static class NamespaceMarker; }
namespace Content.Shared.Contraband { internal static class NamespaceMarker; }
namespace Content.Shared.CriminalRecords { internal static class NamespaceMarker; }
namespace Content.Shared.Damage.Events { internal static class NamespaceMarker; }
namespace Content.Shared.Emoting { internal static class NamespaceMarker; }
namespace Content.Shared.Explosion.EntitySystems { internal static class NamespaceMarker; }
namespace Content.Shared.Ghost.Roles.Components { internal static class NamespaceMarker; }
namespace Content.Shared.Prying.Systems { internal static class NamespaceMarker; }
namespace Content.Shared.Revenant.Components { internal static class NamespaceMarker; }
namespace Content.Shared.StatusEffect { internal static class NamespaceMarker; }
namespace Content.Shared.Tiles { internal static class NamespaceMarker; }
namespace Content.Shared.Weapons.Melee.Components { internal static class NamespaceMarker; }
namespace Content.Shared.Weapons.Ranged { internal static class NamespaceMarker; }
namespace Content.Shared.Arcade { internal static class NamespaceMarker; }
