using System.Collections.Immutable;
using Content.Shared.Roles;
using Content.Shared.Roles.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Serialization;
using Robust.Shared.Utility;

namespace Content.Velrivo.Server.Gangwars.Roles;

[RegisterComponent]
public sealed partial class GangRoleComponent : BaseMindRoleComponent
{
}
