/*
 * When an entity with an ActorComponent raises PrizeWonEvent, adds one progress to every
 * achievement whose condition lists the won prize.
 */
using Content.Velrivo.Shared.SlotMachine;
using Robust.Shared.Player;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class PrizeWonConditionSystem : AchievementConditionSystem<PrizeWonCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<ActorComponent, PrizeWonEvent>(OnPrizeWon);
    }

    private void OnPrizeWon(Entity<ActorComponent> ent, ref PrizeWonEvent args)
    {
        foreach (var (prototype, condition) in Entries)
        {
            // A prize listed by several conditions advances each of them.
            if (condition.Prizes.Contains(args.Prize))
                Achievements.AddProgress(ent, prototype);
        }
    }
}
