/*
 * Defines a condition that lists departments, and a system that checks it on entities with a mind
 * container: the check passes when the mind's job belongs to any listed department.
 */
using Content.Shared.EntityConditions;
using Content.Shared.Mind.Components;
using Content.Shared.Roles;
using Content.Shared.Roles.Jobs;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.EntityConditions;

/// <summary>
/// Checks if the entity is part of a department.
/// </summary>
public sealed partial class DepartmentCondition : EntityConditionBase<DepartmentCondition>
{
    /// <summary>
    /// The departments to check for
    /// </summary>
    [DataField(required: true)]
    public List<ProtoId<DepartmentPrototype>> Departments = new();

    public override string EntityConditionGuidebookText(IPrototypeManager prototype) =>
        string.Empty;
}

public sealed class DepartmentEntityConditionSystem : EntityConditionSystem<MindContainerComponent, DepartmentCondition>
{
    [Dependency] private readonly SharedJobSystem _jobs = default!;
    
    protected override void Condition(Entity<MindContainerComponent> entity, ref EntityConditionEvent<DepartmentCondition> args)
    {
        // If no job is found for the mind, the method returns without touching args.Result.
        if (!_jobs.MindTryGetJobId(entity.Comp.Mind, out var job) || job == null)
            return;
        
        // A job may belong to several departments, and one match among them is enough.
        if (!_jobs.TryGetAllDepartments(job!.Value.Id, out var departments))
            return;

        foreach (var dept in departments)
        {
            if (!args.Condition.Departments.Contains(dept.ID))
                continue;

            // Result is only ever set to true here, so a failed check leaves its earlier value in
            // place.
            args.Result = true;
            break;
        }
    }
}
