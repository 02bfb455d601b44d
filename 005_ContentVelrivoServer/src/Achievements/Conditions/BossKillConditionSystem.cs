/*
 * When an entity with AggressiveComponent is killed, every boss-kill entry whose filters match it
 * gives each aggressor listed in the event one point of progress.
 */
using Content.Shared._Lavaland.Aggression;
using Content.Shared.Whitelist;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class BossKillConditionSystem : AchievementConditionSystem<BossKillCondition>
{
    [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<AggressiveComponent, AggressiveKilledEvent>(OnKilled);
    }

    private void OnKilled(Entity<AggressiveComponent> ent, ref AggressiveKilledEvent args)
    {
        foreach (var (achievement, cond) in Entries)
        {
            // A null whitelist passes here, so the entry then filters only by prototype.
            if (!_whitelist.IsWhitelistPassOrNull(cond.Whitelist, ent))
                continue;

            // With a prototype list set, an entity that has no prototype is skipped; with no list,
            // any prototype passes.
            if (cond.Prototypes is {} protos &&
                (Prototype(ent) is not {} proto || !protos.Contains(proto.ID)))
                continue;

            // Progress is given per matching entry, so a kill that matches two entries gives each
            // aggressor two points in total.
            foreach (var aggressor in args.Aggressors)
            {
                Achievements.AddProgress(aggressor, achievement, 1);
            }
        }
    }
}
