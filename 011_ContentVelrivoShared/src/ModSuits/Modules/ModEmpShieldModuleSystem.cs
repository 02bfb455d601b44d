/*
 * Protects a suit from EMPs while it holds a shield module. Any installed module with the shield
 * component cancels the suit's EMP attempt, unless that module requires being active and is off.
 */
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Shared.Emp;
using Robust.Shared.Containers;

namespace Content.Velrivo.Shared.ModSuits.Modules;

public sealed class ModEmpShieldModuleSystem : EntitySystem
{
    [SubscribeLocalEvent]
    private void OnSuitEmpAttempt(Entity<ModSuitComponent> ent, ref EmpAttemptEvent args)
    {
        // Already cancelled elsewhere, so the module loop is not needed.
        if (args.Cancelled)
            return;

        foreach (var modEnt in ent.Comp.ModulesContainer.ContainedEntities)
        {
            // && binds tighter than ||, so a module is skipped only when it both requires activity
            // and is inactive.
            if (!TryComp(modEnt, out ModEmpShieldModuleComponent? comp)
                || !TryComp(modEnt, out ModModuleComponent? module)
                || comp.RequireActive && !module.Active)
                continue;

            args.Cancelled = true;
            return;
        }
    }
}
