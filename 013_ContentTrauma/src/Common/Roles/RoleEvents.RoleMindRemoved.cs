using Robust.Shared.GameObjects;

namespace Content.Trauma.Common.Roles;

/// <summary>
/// Raised on the role entity when the role is removed from a mind.
/// </summary>
[ByRefEvent]
public record struct RoleMindRemovedEvent(EntityUid Mind, EntityUid Mob);
