/*
 * Achievement condition naming one department prototype by ID; Department defaults to Command when
 * the data leaves it unset.
 */
using Content.Shared.IdentityManagement;
using Content.Shared.Mind;
using Content.Shared.Roles;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class CommandProtectedCondition : AchievementCondition
{
    [DataField]
    public ProtoId<DepartmentPrototype> Department = "Command";
}
