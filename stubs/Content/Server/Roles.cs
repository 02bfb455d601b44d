// Stand-in for the base game's server roles: Content.Server.Roles.
using Content.Shared.Roles;

namespace Content.Server.Roles;

public sealed class RoleSystem : SharedRoleSystem;
