using Content.Shared.Roles.Components;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.SlaughterDemon.Roles;


[RegisterComponent]
public sealed partial class SlaughterDemonRoleComponent : BaseMindRoleComponent
{
}
