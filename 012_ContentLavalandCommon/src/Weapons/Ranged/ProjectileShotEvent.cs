using Robust.Shared.GameObjects;

namespace Content.Lavaland.Common.Weapons.Ranged;

[ByRefEvent]
public partial record struct ProjectileShotEvent(EntityUid FiredProjectile);
