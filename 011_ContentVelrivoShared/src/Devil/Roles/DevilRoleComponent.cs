using Content.Shared.Roles.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Devil.Roles;

[RegisterComponent]
public sealed partial class DevilRoleComponent : BaseMindRoleComponent;
