/*
 * Cancels an objective's requirement check when no entity anywhere holds a
 * CyberneticMantleComponent, by handling RequirementCheckEvent on entities that carry the
 * requirement component.
 */
using Content.Omu.Server.Objectives.Components;
using Content.Omu.Shared.Clothing.Components;
using Content.Shared.Objectives.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.Utility;

namespace Content.Omu.Server.Objectives.Systems;

public sealed class CyberneticMantleExistsOnStationRequirementSystem : EntitySystem
{
    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<CyberneticMantleExistsOnStationRequirementComponent, RequirementCheckEvent>(OnCheck);
    }

    private void OnCheck(EntityUid uid,
        CyberneticMantleExistsOnStationRequirementComponent comp,
        ref RequirementCheckEvent args)
    {
        // Another requirement has already failed the check, so there is nothing left to decide
        // here.
        if (args.Cancelled)
            return;

        var query = EntityManager.GetAllComponents(typeof(CyberneticMantleComponent));

        // Only the first result is read, so one mantle anywhere is enough for the check to pass.
        if (!query.FirstOrNull().HasValue)
            args.Cancelled = true;
    }
}
