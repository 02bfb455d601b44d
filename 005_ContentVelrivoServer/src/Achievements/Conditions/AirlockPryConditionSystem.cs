/*
 * Counts prying open an airlock toward achievements. On each PriedEvent raised on an airlock,
 * every entry gets one point for the user who pried it, except entries that require an unpowered
 * door while this door has power.
 */
using Content.Server.Power.Components;
using Content.Server.Power.EntitySystems;
using Content.Shared.Doors.Components;
using Content.Shared.Prying.Components;
using Robust.Shared.IoC;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class AirlockPryConditionSystem : AchievementConditionSystem<AirlockPryCondition>
{
    [Dependency] private readonly PowerReceiverSystem _power =  default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<AirlockComponent, PriedEvent>(OnPried);
    }

    private void OnPried(Entity<AirlockComponent> airlock, ref PriedEvent args)
    {
        // The power state is read once before the loop because it is the same for every entry.
        var isPowered = _power.IsPowered(airlock.Owner);
        foreach (var (id, condition) in Entries)
        {
            if (condition.RequireUnpowered && isPowered)
                continue;

            Achievements.AddProgress(args.User, id, 1);
        }
    }
}
