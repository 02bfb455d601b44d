/*
 * Sums the chaos scores of game rules that are both delayed-start and antag-selecting, each spread
 * over FullChaosInterval, and logs the total when it is positive.
 */
using Content.Server.Administration.Logs;
using Content.Server.Antag.Components;
using Content.Shared.Database;
using Content.Shared.GameTicking.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Omu.Server.StationEvents.SecretDoublePlus.ChaosFactors;

/// <summary>
/// Increases chaos based on pending delayed-start rule entities.
/// </summary>
public sealed partial class PendingRuleFactor : ChaosFactor
{
    [Dependency] private readonly IAdminLogManager _adminLogger = default!;
    [Dependency] private readonly IEntityManager _entityManager = default!;

    [DataField]
    public float FullChaosInterval = 1200f; // In seconds, defaults to 20 minutes, after which the rule will fully contribute chaos

    protected override float CalculateChaos(ChaosContext context)
    {
        var chaos = 0f;
        var query = _entityManager.EntityQueryEnumerator<DelayedStartRuleComponent, AntagSelectionComponent, GameRuleComponent>();
        while (query.MoveNext(out _, out var selection, out var rule))
        {
            var subtotal = 0f;
            // Each pre-selected antag definition contributes its score times its selected session
            // count, and a definition with no score adds 0. For example, a score of 600 with 2
            // sessions over 1200 seconds adds 1.
            foreach (var (def, sessions) in selection.PreSelectedSessions)
            {
                subtotal += def.ChaosScore.GetValueOrDefault() * sessions.Count / FullChaosInterval;
            }

            // Falls back to the rule's own chaos score only when the definitions summed to exactly
            // zero, such as when none are pre-selected yet.
            if (subtotal == 0f)
                subtotal = rule.ChaosScore.GetValueOrDefault() / FullChaosInterval;

            chaos += subtotal;
        }

        if (chaos > 0f)
            _adminLogger.Add(LogType.Chaos, $"Pending Rule Factor adding {chaos} chaos per second");
        return chaos;
    }
}
