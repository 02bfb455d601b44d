/*
 * Advances the NukiePayback condition by one for each player with an attached entity when a nuke
 * explodes. This happens only if an active nuke-ops rule lists NukeExploded among its win
 * conditions.
 */
using Content.Server.GameTicking.Rules;
using Content.Server.GameTicking.Rules.Components;
using Content.Server.Nuke;
using Content.Shared.GameTicking.Components;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class NukiePaybackConditionSystem : SessionsConditionSystem<NukiePaybackCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        // Ordered after NukeopsRuleSystem's handler, so any win condition it records for this
        // explosion is present when checked here.
        SubscribeLocalEvent<NukeExplodedEvent>(OnNukeExploded,
            after: new[] { typeof(NukeopsRuleSystem) });
    }

    private void OnNukeExploded(NukeExplodedEvent ev)
    {
        var rules = EntityQueryEnumerator<ActiveGameRuleComponent, NukeopsRuleComponent>();
        while (rules.MoveNext(out _, out _, out var nukie))
        {
            if (!nukie.WinConditions.Contains(WinCondition.NukeExploded))
                continue;

            ProgressAllPlayers();
            // Returning here awards once per explosion even when several matching rules are
            // active.
            return;
        }
    }
}
