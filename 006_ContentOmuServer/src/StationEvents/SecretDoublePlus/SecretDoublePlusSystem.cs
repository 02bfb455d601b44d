/*
 * Runs the game director, which keeps a chaos score that starts negative as a budget sized by
 * player count. The score drifts every tick through the configured factors, and starting any game
 * rule adds that rule's chaos back to it. When the rule is added, it rolls the score and this
 * round's change multiplier, then spends the budget on roundstart antags. Each active tick applies
 * queued admin operations and adds factor drift. At each scheduled time it picks a midround event
 * weighted by how closely its chaos matches the remaining budget, and both paths pick and start
 * through the same helpers.
 */
using Content.Velrivo.Common.CCVar;
using Content.Velrivo.Server.StationEvents.Components;
using Content.Velrivo.Shared.StationEvents;
using Content.Omu.Common.CCVar;
using Content.Omu.Server.StationEvents.SecretDoublePlus.ChaosFactors;
using Content.Server.Administration.Logs;
using Content.Server.Antag;
using Content.Server.Antag.Components;
using Content.Server.Chat.Managers;
using Content.Server.GameTicking;
using Content.Server.GameTicking.Rules;
using Content.Server.GameTicking.Rules.Components;
using Content.Server.StationEvents;
using Content.Shared.CCVar;
using Content.Shared.Database;
using Content.Shared.GameTicking.Components;
using Content.Shared.Random.Helpers;
using Content.Shared.Tag;
using Robust.Server.Player;
using Robust.Shared.Configuration;
using Robust.Shared.GameObjects;
using Robust.Shared.Maths;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;
using Robust.Shared.Timing;
using Robust.Shared.Utility;

namespace Content.Omu.Server.StationEvents.SecretDoublePlus;

public sealed class SecretDoublePlusSystem : GameRuleSystem<SecretDoublePlusComponent>
{
    [Dependency] private readonly IAdminLogManager _adminLogger = default!;
    [Dependency] private readonly IComponentFactory _factory = default!;
    [Dependency] private readonly IChatManager _chat = default!;
    [Dependency] private readonly IConfigurationManager _cfg = default!;
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly ILogManager _log = default!;
    [Dependency] private readonly IPlayerManager _playerManager = default!;
    [Dependency] private readonly IPrototypeManager _prototypeManager = default!;
    [Dependency] private readonly IRobustRandom _random = default!;

    [Dependency] private readonly AntagSelectionSystem _antagSelection = default!;
    [Dependency] private readonly EventManagerSystem _event = default!;
    [Dependency] private readonly TagSystem _tag = default!;
    [Dependency] private readonly GameTicker _ticker = default!;

    /// <summary>
    /// Cached config values, kept current by the subscriptions in Initialize.
    /// </summary>
    private float _minimumTimeUntilFirstEvent;
    private float _roundstartChaosScoreMultiplier;
    private bool _verboseGameDirectorChatLogs;

    private ISawmill _sawmill = default!;

    public override void Initialize()
    {
        base.Initialize();

        _sawmill = _log.GetSawmill("secret_double_plus");
        // The trailing true runs the callback immediately, so these fields hold values before the
        // first Added or tick reads them.
        Subs.CVar(_cfg, GoobCVars.MinimumTimeUntilFirstEvent, value => _minimumTimeUntilFirstEvent = value, true);
        Subs.CVar(_cfg, GoobCVars.RoundstartChaosScoreMultiplier, value => _roundstartChaosScoreMultiplier = value, true);
        Subs.CVar(_cfg, OmuCVars.VerboseGameDirectorChatLogs, value => _verboseGameDirectorChatLogs = value, true);

        // Clears the exported chaos gauge when the component shuts down, so the metric does not
        // keep showing the last score.
        SubscribeLocalEvent<SecretDoublePlusComponent, ComponentShutdown>(ResetMetrics);
    }

    protected override void Added(EntityUid uid, SecretDoublePlusComponent scheduler, GameRuleComponent gameRule, GameRuleAddedEvent args)
    {
        int totalPlayers = GetTotalPlayerCount(_playerManager.Sessions);
        // The budget is negative. For example, with 20 players, bounds 1 and 2, a per-player roll
        // of 1.5 and a multiplier of 1, the roll is 30 and the score becomes -30, which started
        // rules then add back toward zero.
        scheduler.ChaosScore = -1f * _random.NextFloat(scheduler.MinStartingChaos * totalPlayers, scheduler.MaxStartingChaos * totalPlayers) * _roundstartChaosScoreMultiplier;

        // Raising a uniform roll to the exponent biases it toward 0, so the multiplier usually
        // stays near 1. For example, a roll of 0.5 with exponent 2 gives 0.25, and with the 0.5
        // bound the multiplier is 1 + (0.5 - 1) × 0.25 = 0.875.
        float lerpAmount = MathF.Pow(_random.NextFloat(), scheduler.ChaosChangeVariationExponent);
        // A coin flip decides whether this round drifts slower (min bound) or faster (max bound).
        float variationBound = _random.Prob(0.5f) ? scheduler.ChaosChangeVariationMin : scheduler.ChaosChangeVariationMax;
        scheduler.ChaosChangeVariation = MathHelper.Lerp(1.0f, variationBound, lerpAmount);

        LogMessage($"Using chaos change multiplier of {scheduler.ChaosChangeVariation}", true);

        foreach (var chaosFactor in scheduler.ChaosFactors)
        {
            chaosFactor.Initialize();
        }

        LogMessage($"Initial chaos score: {scheduler.ChaosScore} (based on {totalPlayers} total players)", true);
        // Runs after the score is rolled, because roundstart picks spend that score.
        TrySpawnRoundstartAntags(scheduler);
    }

    protected override void ActiveTick(EntityUid uid, SecretDoublePlusComponent scheduler, GameRuleComponent gameRule, float frameTime)
    {
        // Set before this tick's changes, so the gauge shows the score as the previous tick left
        // it.
        SecretDoublePlusMetrics.ChaosScore.Set(scheduler.ChaosScore);

        // Admin operations go first, so a Set is followed by this tick's factor drift rather than
        // being overwritten by it.
        ApplyPendingOperations(scheduler);

        float ramping = GetRamping(scheduler);
        float eventSpeedup = _event.EventSpeedup;
        float chaosChangeMultiplier = scheduler.ChaosChangeVariation;

        foreach (var chaosFactor in scheduler.ChaosFactors)
        {
            // Each factor's drift is scaled by the global event speedup and this round's
            // variation, so faster event settings also move the score faster.
            scheduler.ChaosScore +=
                chaosFactor.CalculateTimeAdjustedChaos(new ChaosContext(frameTime, ramping)) * eventSpeedup * chaosChangeMultiplier;
        }

        var currentTime = _timing.CurTime;
        // TimeNextEvent starts at zero, so the very first tick always gets past this check.
        if (currentTime < scheduler.TimeNextEvent)
            return;

        // Zero marks the first pass. It only schedules the first event after the configured
        // minimum delay and picks nothing.
        if (scheduler.TimeNextEvent == TimeSpan.Zero)
        {
            float first = _minimumTimeUntilFirstEvent;
            scheduler.TimeNextEvent = currentTime + TimeSpan.FromSeconds(first);
            LogMessage($"Started, first event in {first} seconds", true);
            return;
        }

        // A uniform roll between the bounds, shortened by ramping and speedup. For example, a 900
        // s roll with ramping 1.5 and speedup 1 gives 600 s.
        var eventInterval = TimeSpan.FromSeconds(_random.NextDouble(
            scheduler.EventIntervalMin.TotalSeconds,
            scheduler.EventIntervalMax.TotalSeconds) / ramping / eventSpeedup);

        scheduler.TimeNextEvent = currentTime + eventInterval;

        LogMessage($"Chaos score: {scheduler.ChaosScore}, Next event at: {_ticker.RoundDuration() + eventInterval} (ramping {ramping})",
            true);

        // Checked after rescheduling, so a skipped tick still waits a full interval before the
        // next try.
        if (ShouldSkipTick(scheduler))
        {
            SecretDoublePlusMetrics.SkippedEvents.Inc();
            LogMessage("Skipping event tick", true);
            return;
        }

        float movingBudgetMultiplier = 1f;
        // Only an unspent (negative) score holds part of the budget back. A positive score is
        // aimed at in full, and its negated target favours events with negative chaos.
        if (scheduler.ChaosScore < 0)
        {
            movingBudgetMultiplier = GetSavedChaosBudgetMultiplier(scheduler);
        }

        // The target is the chaos that would bring the score back toward zero. For example, a
        // score of -40 with multiplier 0.8 asks for events near +32.
        float targetChaos = -scheduler.ChaosScore * movingBudgetMultiplier;
        var events = GetPossibleEvents(uid, scheduler);
        var midroundEventWeights = BuildChaosWeightedDict(scheduler, events, targetChaos, scheduler.MidRoundChaosMatchingPower);

        // Empty when the target is zero, no candidates remain, or the weights do not sum above
        // zero; this interval then passes with no event.
        if (midroundEventWeights.Count == 0)
            return;

        var pick = PickAndLog(midroundEventWeights, targetChaos);
        StartRule(scheduler, pick);
    }

    /// <summary>
    /// Spends the starting budget. The first pick comes from the primary table and later picks from
    /// the roundstart table, looping while the score is negative and at most 50 times.
    /// </summary>
    private void TrySpawnRoundstartAntags(SecretDoublePlusComponent scheduler)
    {
        if (scheduler.NoRoundstartAntags) return;

        var baseAntagDict = _prototypeManager.Index(scheduler.PrimaryAntagsWeightTable).Weights.ToDictionary();
        var baseAntagEvents = BuildSelectedEventsFromDict(baseAntagDict);

        // Rolled once before the loop, so every attempt at a primary rule aims at the same target.
        float primaryTarget = -scheduler.ChaosScore * GetSavedChaosBudgetMultiplier(scheduler);

        var roundStartEventDict = _prototypeManager.Index(scheduler.RoundStartAntagsWeightTable).Weights.ToDictionary();
        var roundStartEvents = BuildSelectedEventsFromDict(roundStartEventDict);

        bool primaryRuleAdded = false;

        for (int i = 0; scheduler.ChaosScore < 0 && i < 50; i++)
        {
            var searchPool = baseAntagEvents;
            var searchTarget = primaryTarget;

            // Once a primary rule has started, its chaos is already in the score, so each later
            // pass retargets from the current score.
            if (primaryRuleAdded)
            {
                searchPool = roundStartEvents;
                searchTarget = -scheduler.ChaosScore * GetSavedChaosBudgetMultiplier(scheduler);
            }

            var roundstartEventWeights = BuildChaosWeightedDict(scheduler, searchPool, searchTarget, scheduler.RoundStartChaosMatchingPower);

            if (roundstartEventWeights.Count == 0)
                return;

            var pick = PickAndLog(roundstartEventWeights, searchTarget);

            bool isLoneSpawn = IsLoneSpawn(scheduler, pick);

            // The pick leaves both pools whether or not it starts, so a rule that fails its player
            // count is not tried again.
            if (!scheduler.IgnoreIncompatible)
            {
                baseAntagEvents.RemoveAll(e => e.Proto.ID == pick.Proto.ID);
                roundStartEvents.RemoveAll(e => e.Proto.ID == pick.Proto.ID);
            }

            // A rule tagged as a lone run is refused once anything has started; if it starts
            // first, the check below ends the loop so nothing joins it.
            if (GameTicker.ReadyPlayerCount() >= pick.MinPlayers && !(primaryRuleAdded && isLoneSpawn))
            {
                LogMessage($"Roundstart rule chosen: {pick.Proto.ID} with score {pick.ChaosScore}", true);

                // Only roundstart picks use antag scaling, so they can be shrunk to fit the
                // remaining budget.
                StartRule(scheduler, pick, shouldScale: true);
                primaryRuleAdded = true;

                // Roundstart candidates listed as incompatible with the started rule are dropped;
                // the primary pool is no longer searched after the first start.
                if (!scheduler.IgnoreIncompatible && _prototypeManager.TryIndex<IncompatibleGameModesPrototype>(pick.Proto.ID, out var incompatible))
                {
                    roundStartEvents = roundStartEvents.Where(w => !incompatible.Modes.Contains(w.Proto.ID)).ToList();
                }

                // Ends the loop when no roundstart candidates remain or a lone-run rule has just
                // started.
                if (roundStartEvents.Count == 0 | isLoneSpawn)
                    return;
            }
        }
    }

    /// <summary>
    /// Starts a gamerule based on the passed selectedEvent variable.
    /// </summary>
    /// <param name="selected">The event to start</param>
    /// <param name="shouldScale">Use antag scaling. False for midround</param>
    /// <param name="scheduler"> The component of the gamerule to pull information from.</param>
    private void StartRule(SecretDoublePlusComponent scheduler, SelectedEvent selected, bool shouldScale = false)
    {
        SecretDoublePlusMetrics.EventSelected.WithLabels(selected.Proto.ID).Inc();
        var ent = _ticker.AddGameRule(selected.Proto.ID);
        var chaosScore = selected.ChaosScore;

        // Scales only when the rule would overshoot, meaning its chaos plus the negative score is
        // above zero, and only for rules that have antag selection.
        if (shouldScale
            && chaosScore + scheduler.ChaosScore > 0
            && TryComp<AntagSelectionComponent>(ent, out var antagSelection))
        {
            // The scale is the share of the rule the budget can afford. For example, a score of
            // -30 and rule chaos 50 give 0.6, so antag counts are scaled by 0.6 and chaos is
            // recomputed for 60% of the players.
            var scale = Math.Clamp(-scheduler.ChaosScore / chaosScore, 0, 1);
            _antagSelection.ScaleAntagDefinitionCounts((ent, antagSelection), scale);
            chaosScore = GetChaosScore(selected.Proto, selected.ChaosScore, scale);
            LogMessage($"Scaling selected rule {selected.Proto.ID} by {scale}, adjusted chaos score {chaosScore}", _verboseGameDirectorChatLogs);
        }

        // Adding the rule's chaos is what repays the budget; unscaled picks add their full value.
        scheduler.ChaosScore += chaosScore;
    }

    /// <summary>
    /// Turns a weight table into candidates, skipping IDs that are not entity prototypes or lack a
    /// game-rule component.
    /// </summary>
    private List<SelectedEvent> BuildSelectedEventsFromDict(Dictionary<string, float> weights)
    {
        var selectedEvents = new List<SelectedEvent>();

        foreach (var (id, weight) in weights)
        {
            if (!_prototypeManager.TryIndex<EntityPrototype>(id, out var proto))
                continue;

            if (!proto.TryGetComponent<GameRuleComponent>(out var ruleComponent, _factory))
                continue;

            var chaos = GetChaosScore(proto, ruleComponent.ChaosScore);

            selectedEvents.Add(new SelectedEvent(proto, weight, chaos, ruleComponent.MinPlayers));
        }

        return selectedEvents;
    }

    private List<SelectedEvent> GetPossibleEvents(EntityUid uid, SecretDoublePlusComponent scheduler)
    {
        int? maxOccurrences = !scheduler.IgnoreTimings ? null : int.MaxValue;

        TimeSpan? lastRun = !scheduler.IgnoreTimings ? null : TimeSpan.MaxValue;

        var scheduledEvents = _event.AvailableEvents(
            scheduler.IgnoreTimings,
            maxOccurrences,
            lastRun,
            1f / GetRamping(scheduler)
        );

        var allEvents = scheduledEvents;

        // When the rule entity carries selected game rules, the pool narrows to them; on failure
        // the full list is kept and an error is logged.
        if (TryComp<SelectedGameRulesComponent>(uid, out var selectedRules))
        {
            if (_event.TryBuildLimitedEvents(selectedRules.ScheduledGameRules, scheduledEvents, out var limitedEvents))
                allEvents = limitedEvents;
            else
                _sawmill.Error($"SelectedRules was found but TryBuildLimitedEvents failed, falling back to all events");
        }

        var events = new List<SelectedEvent>();

        foreach (var (eventProto, eventComp) in allEvents)
        {
            // Excludes events by their event type, not by prototype ID.
            if (scheduler.DisallowedEvents.Contains(eventComp.EventType))
                continue;
            if (!eventProto.TryGetComponent<GameRuleComponent>(out var ruleComponent, _factory))
                continue;

            var chaos = GetChaosScore(eventProto, ruleComponent.ChaosScore);

            events.Add(new SelectedEvent(eventProto, eventComp.Weight, chaos, ruleComponent.MinPlayers));
        }

        return events;
    }

    private Dictionary<SelectedEvent, float> BuildChaosWeightedDict(SecretDoublePlusComponent scheduler,
        List<SelectedEvent> events, float targetChaos, float matchingPower)
    {
        // A zero target would divide by zero in the distance below, so nothing is weighted.
        if (targetChaos == 0) return [];

        var weightedDict = new Dictionary<SelectedEvent, float>();
        foreach (var item in events)
        {
            // Negative weights are dropped, while zero weights stay in the dictionary.
            if (item.Weight < 0)
                continue;

            // Weight falls with relative distance from the target. For example, target 30 and
            // chaos 15 give a diff of 0.5 and, at power 2, a multiplier of (1/1.5)² ≈ 0.44; an
            // exact match keeps full weight.
            var diff = MathF.Abs(targetChaos - item.ChaosScore) / MathF.Abs(targetChaos);
            var multiplier = MathF.Pow(1f / (1f + diff), matchingPower);
            // Events whose chaos has the opposite sign to the target are scaled by
            // OppositeDirectionEventChance, so at its default of 0 they get zero weight.
            if (targetChaos * item.ChaosScore < 0)
                multiplier *= scheduler.OppositeDirectionEventChance;

            weightedDict[item] = item.Weight * multiplier;
        }

        LogWeightedDict(weightedDict);

        // A pool whose weights all came out zero, such as one with only opposite-direction events,
        // is rejected, so the random pick never sees a zero total.
        if (!ValidateChaosWeightedDict(weightedDict, targetChaos))
        {
            return [];
        }

        return weightedDict;
    }

    private bool ValidateChaosWeightedDict(Dictionary<SelectedEvent, float> weights, float targetChaos)
    {
        var count = weights.Count;
        // An empty dictionary counts as valid, because callers check Count themselves.
        if (count == 0)
            return true;

        var sum = weights.Values.Sum();
        if (sum > 0)
            return true;

        _sawmill.Warning($"Chaos Weighted Dict Returned Negative or Zero sum, skipping. " +
                         $"target_chaos: {targetChaos} " +
                         $"weight_sum: {sum} " +
                         $"weight_count: {count}");
        return false;
    }


    private void ApplyPendingOperations(SecretDoublePlusComponent scheduler)
    {
        // Drains in queue order. For example, Set 10 followed by Add 5 leaves the score at 15.
        while (scheduler.PendingOperations.TryDequeue(out var op))
        {
            switch (op.Operation)
            {
                case ChaosOperationType.Set:
                    scheduler.ChaosScore = op.Amount;
                    break;
                case ChaosOperationType.Add:
                    scheduler.ChaosScore += op.Amount;
                    break;
            }
        }
    }

    /// <summary>
    /// For rules with antag selection, chaos is each definition's chaos times its target antag
    /// count for the scaled player count. If that total is not above zero, the rule's own chaos or
    /// 0 is used.
    /// </summary>
    private float GetChaosScore(EntityPrototype ruleProto, float? defaultChaos, float playerCountScale = 1f)
    {
        if (!ruleProto.TryGetComponent<AntagSelectionComponent>(out var antagSelection, _factory))
            return defaultChaos ?? 0f;

        float antagsChaos = 0f;
        // For example, playerCountScale 0.6 with 50 players counts 30, matching how StartRule
        // scales antag counts.
        var totalPlayers = (int)MathF.Round(playerCountScale * GetTotalPlayerCount(_playerManager.Sessions));

        foreach (var definition in antagSelection.Definitions)
        {
            if (definition.ChaosScore == null)
                continue;

            var count = _antagSelection.GetTargetAntagCount((EntityUid.Invalid, antagSelection), totalPlayers, definition);
            antagsChaos += definition.ChaosScore.Value * count;
        }

        if (antagsChaos > 0)
            return antagsChaos;

        return defaultChaos ?? 0f;
    }

    private bool ShouldSkipTick(SecretDoublePlusComponent scheduler)
    {
        if (scheduler.MidRoundSkipChance <= 0)
            return false;

        // The skip chance halves for each MidRoundSkipRange the score's magnitude lies beyond the
        // first. With range 100, chance 0.4 and score -250, the ratio is 2.5, giving 1.5 steps and
        // 0.4 × 0.354 ≈ 0.14; inside the range the chance stays 0.4.
        var absChaos = MathF.Abs(scheduler.ChaosScore);
        var ratio = absChaos / scheduler.MidRoundSkipRange;
        var stepsAboveRange = MathF.Max(0f, ratio - 1f);
        var skipChance = MathF.Min(1f, MathF.Pow(0.5f, stepsAboveRange) * scheduler.MidRoundSkipChance);

        return _random.Prob(skipChance);
    }

    /// <summary>
    /// Always false when incompatibilities are ignored, so lone-run tags then have no effect.
    /// </summary>
    private bool IsLoneSpawn(SecretDoublePlusComponent schedulerComponent, SelectedEvent e)
    {
        if (schedulerComponent.IgnoreIncompatible)
            return false;

        if (!e.Proto.TryGetComponent<TagComponent>(out var tags, _factory))
            return false;

        var loneTag = new ProtoId<TagPrototype>("LoneRunRule");
        return _tag.HasTag(tags, loneTag);
    }

    private SelectedEvent PickAndLog(Dictionary<SelectedEvent, float> weights, float? targetChaos = null)
    {
        // The pick uses the chaos-adjusted weights; the log reports the picked entry's share of
        // their total.
        var selected = _random.Pick(weights);
        var weightSum = weights.Values.Sum();
        LogMessage($"Attempting to run {selected.Proto.ID} \n" +
                   $"| Chaos Value: {selected.ChaosScore} \n" +
                   $"| Target Chaos: {targetChaos?.ToString() ?? "N/A"} \n" +
                   $"| Raw Weight: {selected.Weight} \n" +
                   $"| Chaos Adjusted Weight: {weights[selected]} \n" +
                   $"| Weight Sum: {weightSum} \n" +
                   $"| Roll Chance: {weights[selected] / weightSum * 100}%",
            _verboseGameDirectorChatLogs);

        return selected;
    }

    /// <summary>
    /// The event system's player count bias is added here, so both starting budgets and antag chaos
    /// see the biased count.
    /// </summary>
    private int GetTotalPlayerCount(IList<ICommonSession> pool) =>
        _antagSelection.GetTotalPlayerCount(pool) + _event.PlayerCountBias;

    /// <summary>
    /// Grows linearly with round time. For example, SpeedRamping 0.0005 after 1200 s gives 1.6, and
    /// at the default of 0 it stays 1.
    /// </summary>
    private float GetRamping(SecretDoublePlusComponent scheduler) =>
        1 + (float)_ticker.RoundDuration().TotalSeconds * scheduler.SpeedRamping;

    /// <summary>
    /// Holds back a random share of up to the clamped range. For example, a range of 0.2 yields a
    /// multiplier between 0.8 and 1.
    /// </summary>
    private float GetSavedChaosBudgetMultiplier(SecretDoublePlusComponent scheduler) =>
        1 - _random.NextFloat(Math.Clamp(scheduler.SaveChaosBudgetRange, 0, 1));

    private void LogWeightedDict(Dictionary<SelectedEvent, float> weights)
    {
        // Each row shows the entry's share of the total, its chaos, raw weight, adjusted weight
        // and ID; these rows are never sent to chat.
        var weightSum = weights.Values.Sum();

        LogMessage($"Chaos Weights: \n" +
                   $"{string.Join("\n", weights.Select(p => $"| {(p.Value / weightSum) * 100:F2}% | {p.Key.ChaosScore,4} | {p.Key.Weight,4} | {p.Value:G4} | {p.Key.Proto.ID}"))}",
            false);
    }

    private void LogMessage(string message, bool showChat = true)
    {
        // Chat-visible messages are logged at Medium impact and log-only messages at High impact.
        _adminLogger.Add(LogType.SecretDoublePlus, showChat ? LogImpact.Medium : LogImpact.High,
            $"{message}");

        if (showChat)
            _chat.SendAdminAnnouncement("SecretDoublePlus " + message);
    }

    private void ResetMetrics(Entity<SecretDoublePlusComponent> ent, ref ComponentShutdown args)
    {
        SecretDoublePlusMetrics.ChaosScore.Set(0);
    }
}
