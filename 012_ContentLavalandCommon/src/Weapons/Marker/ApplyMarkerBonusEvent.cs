using Robust.Shared.GameObjects;

namespace Content.Lavaland.Common.Weapons.Marker;

[ByRefEvent]
public partial record struct ApplyMarkerBonusEvent(EntityUid Target, EntityUid User);
