/*
 * Calls ProgressAllPlayers when the last blob core shuts down during a round while an active blob
 * rule is at the Critical stage. A nuke explosion seen earlier in the round blocks this, and round
 * restart cleanup clears that state, so the three handlers share one boolean.
 */
using Content.Velrivo.Server.Blob.GameTicking;
using Content.Velrivo.Shared.Blob.Components;
using Content.Server.GameTicking;
using Content.Server.Nuke;
using Content.Shared.GameTicking;
using Content.Shared.GameTicking.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class BlobDefeatedConditionSystem : SessionsConditionSystem<BlobDefeatedCondition>
{
    [Dependency] private readonly GameTicker _ticker = default!;

    /// <summary>
    /// Set by any nuke explosion and cleared only by round restart cleanup; while true, every core
    /// shutdown is ignored.
    /// </summary>
    private bool _nukeDetonated;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<BlobCoreComponent, ComponentShutdown>(OnCoreShutdown);
        SubscribeLocalEvent<NukeExplodedEvent>(OnNukeExploded);
        SubscribeLocalEvent<RoundRestartCleanupEvent>(OnRoundRestart);
    }

    private void OnCoreShutdown(Entity<BlobCoreComponent> ent, ref ComponentShutdown args)
    {
        if (Entries.Count == 0 || _nukeDetonated)
            return;

        if (_ticker.RunLevel != GameRunLevel.InRound)
            return;

        // The blob wins as long as any core still exists.
        var cores = EntityQueryEnumerator<BlobCoreComponent>();
        while (cores.MoveNext(out var coreUid, out _))
        {
            // The core now shutting down is skipped, along with cores already terminating; any
            // other live core ends the check with no progress.
            if (coreUid == ent.Owner || TerminatingOrDeleted(coreUid))
                continue;
            return;
        }

        // One active blob rule at Critical is enough; with no active blob rule, critical stays
        // false and nothing is granted.
        var critical = false;
        var rules = EntityQueryEnumerator<ActiveGameRuleComponent, BlobRuleComponent>();
        while (rules.MoveNext(out _, out _, out var rule))
        {
            if (rule.Stage == BlobStage.Critical)
                critical = true;
        }

        if (critical)
            ProgressAllPlayers();
    }

    private void OnNukeExploded(NukeExplodedEvent ev)
    {
        _nukeDetonated = true;
    }

    private void OnRoundRestart(RoundRestartCleanupEvent ev)
    {
        _nukeDetonated = false;
    }
}
