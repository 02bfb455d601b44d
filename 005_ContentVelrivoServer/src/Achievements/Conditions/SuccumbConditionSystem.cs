/*
 * Gives progress to an actor entity that succumbs while critical; the handler runs before
 * CritMobActionsSystem so it sees the event while it is still unhandled, and an event already
 * handled is ignored.
 */
using Content.Server.Mobs;
using Content.Shared.Mobs;
using Robust.Shared.GameObjects;
using Robust.Shared.Player;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class SuccumbConditionSystem : AchievementConditionSystem<SuccumbCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<ActorComponent, CritSuccumbEvent>(OnSuccumb, before: [typeof(CritMobActionsSystem)]);
    }

    private void OnSuccumb(Entity<ActorComponent> ent, ref CritSuccumbEvent args)
    {
        if (args.Handled)
            return;

        ProgressAll(ent);
    }
}
