/*
 * At round end, calls ProgressAllPlayers when every living humanoid attached to a player session
 * is a zombie and at least one such zombie exists.
 */
using Content.Server.GameTicking;
using Content.Shared.Humanoid;
using Content.Shared.Mobs.Systems;
using Content.Shared.Zombies;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class ZombieVictoryConditionSystem : SessionsConditionSystem<ZombieVictoryCondition>
{
    [Dependency] private readonly MobStateSystem _mobState = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<RoundEndTextAppendEvent>(OnRoundEnd);
    }

    private void OnRoundEnd(RoundEndTextAppendEvent ev)
    {
        if (Entries.Count == 0)
            return;

        var livingZombies = 0;
        foreach (var session in PlayerManager.Sessions)
        {
            // Sessions with no attached entity, non-humanoid bodies and bodies that are not alive
            // are left out of the count.
            if (session.AttachedEntity is not { } uid ||
                !HasComp<HumanoidAppearanceComponent>(uid) ||
                !_mobState.IsAlive(uid))
            {
                continue;
            }

            // A single living humanoid that is not a zombie ends the check with no progress.
            if (!HasComp<ZombieComponent>(uid))
                return;
            livingZombies++;
        }

        // Needed because if no living humanoids remain, for example everyone is dead, the loop
        // ends at zero and that gives no progress.
        if (livingZombies > 0)
            ProgressAllPlayers();
    }
}
