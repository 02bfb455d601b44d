/*
 * Credits a vehicle's driver whenever its horn is sounded, for every horn achievement whose
 * optional vehicle whitelist matches. With no whitelist set, any vehicle counts.
 */
using Content.Velrivo.Server.Achievements.Conditions;
using Content.Velrivo.Shared.Vehicles;
using Content.Shared.Whitelist;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Progresses <see cref="VehicleHornCondition"/> achievements when a vehicle is honked.
/// </summary>
public sealed class VehicleHornConditionSystem : AchievementConditionSystem<VehicleHornCondition>
{
    [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<VehicleComponent, VehicleHornedEvent>(OnHorned);
    }

    private void OnHorned(Entity<VehicleComponent> ent, ref VehicleHornedEvent args)
    {
        foreach (var (achievement, condition) in Entries)
        {
            // The OrNull check treats a missing whitelist as a match, and it tests the vehicle
            // entity rather than the horn.
            if (_whitelist.IsWhitelistPassOrNull(condition.Whitelist, ent))
            {
                Achievements.AddProgress(args.Driver, achievement);
            }
        }
    }
}
