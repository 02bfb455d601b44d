using Robust.Shared.GameObjects;

namespace Content.Trauma.Common.Roles;

/// <summary>
/// Raised on the role entity when the role is added to a mind.
/// </summary>
[ByRefEvent]
public record struct RoleMindAddedEvent(EntityUid Mind, EntityUid Mob);
