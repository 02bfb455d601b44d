using Robust.Shared.GameObjects;

namespace Content.Trauma.Common.Roles;

/// <summary>
/// Raised on the role entity when the roles in it change.
/// </summary>
[ByRefEvent]
public record struct RoleGotRemovedEvent(EntityUid Mind, EntityUid? Mob);
