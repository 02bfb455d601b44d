using Robust.Shared.GameObjects;

namespace Content.Lavaland.Common.Weapons;

/// <summary>
/// Raised on relay entities to get their melee weapon entity.
/// </summary>
[ByRefEvent]
public partial record struct GetRelayMeleeWeaponEvent(EntityUid? Found = null, bool Handled = false);
