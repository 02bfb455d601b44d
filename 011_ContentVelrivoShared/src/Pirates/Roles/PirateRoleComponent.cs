using Content.Shared.Roles.Components;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Pirates.Roles;

[RegisterComponent]
public sealed partial class PirateRoleComponent : BaseMindRoleComponent;
