/*
 * Using this module fires an EMP pulse centred on the user's position, with range, energy drain
 * and duration taken from the module component, and the user passed as the source.
 */
using Content.Shared.Emp;

namespace Content.Velrivo.Shared.ModSuits.Modules;

public sealed class ModEmpPulseModuleSystem : EntitySystem
{
    [Dependency] private readonly SharedEmpSystem _emp = default!;

    [SubscribeLocalEvent]
    private void OnUsed(Entity<ModEmpPulseModuleComponent> ent, ref ModModuleUsedEvent args)
    {
        _emp.EmpPulse(Transform(args.User).Coordinates, ent.Comp.Range, ent.Comp.EnergyConsumption, ent.Comp.Duration, args.User);

        args.Handled = true;
    }
}
