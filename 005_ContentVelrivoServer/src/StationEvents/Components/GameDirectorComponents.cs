using Content.Shared.Roles;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.StationEvents.Components;

/// <summary>
/// Spawns reinforcements on a station.
/// </summary>
[RegisterComponent]
public sealed partial class GameDirectorReinforcementComponent : Component
{
    /// <summary>
    /// Departments to use for reinforcements.
    /// Will use the department with the least people that are able to be bodies.
    /// <seealso cref="GameDirectorRequiresStaffComponent"/>
    /// <seealso cref="GameDirector.GameDirectorSystem.DepartmentToJobs"/>
    /// </summary>
    [DataField(required: true)]
    public HashSet<ProtoId<DepartmentPrototype>> Departments = [];

    /// <summary>
    /// Reinforcement ghosts will count as present below this amount of people.
    /// </summary>
    [DataField]
    public int UnderstaffedBelow = 2;

    /// <summary>
    /// Required amount of ghosts to invite.
    /// Will cancel reinforcements arriving if there aren't enough ghosts to choose from.
    /// </summary>
    [DataField]
    public int RequiredGhosts = 1;
}

/// <summary>
/// Game director will require at least 1 of this department to be around to spawn.
/// Used for things like VT where you need the engie for a lot of stuff.
/// </summary>
[RegisterComponent]
public sealed partial class GameDirectorRequiresStaffComponent : Component
{
    /// <summary>
    /// Must be set in the prototype data, since the field is marked required. Because this is a
    /// set, listing the same department twice adds nothing. It takes the same department prototype
    /// ids as the reinforcement Departments list, so one department id can be named in both
    /// components.
    /// </summary>
    [DataField(required: true)]
    public HashSet<ProtoId<DepartmentPrototype>> Departments = [];
}
