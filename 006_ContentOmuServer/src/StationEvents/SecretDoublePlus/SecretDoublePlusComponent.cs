using Content.Omu.Server.StationEvents.SecretDoublePlus.ChaosFactors;
using Content.Shared.Random;
using Robust.Shared.Prototypes;

namespace Content.Omu.Server.StationEvents.SecretDoublePlus;

/// <summary>
/// The game director's rule: a running chaos score, the factors that move it, and how roundstart
/// antags and midround events are picked to fill its budget.
/// </summary>
[RegisterComponent]
public sealed partial class SecretDoublePlusComponent : Component
{
    [ViewVariables]
    public float ChaosScore;

    /// <summary>This round's multiplier on every factor's chaos, rolled when the rule is added.</summary>
    [ViewVariables]
    public float ChaosChangeVariation = 1f;

    [ViewVariables]
    public TimeSpan TimeNextEvent;

    [ViewVariables]
    public Queue<ChaosOperation> PendingOperations = new();

    /// <summary>Starting budget per player, between these two.</summary>
    [DataField]
    public float MinStartingChaos = 1f;

    [DataField]
    public float MaxStartingChaos = 2f;

    [DataField]
    public float ChaosChangeVariationExponent = 2f;

    [DataField]
    public float ChaosChangeVariationMin = 0.5f;

    [DataField]
    public float ChaosChangeVariationMax = 1.5f;

    [DataField]
    public List<ChaosFactor> ChaosFactors = new();

    [DataField]
    public TimeSpan EventIntervalMin = TimeSpan.FromSeconds(600);

    [DataField]
    public TimeSpan EventIntervalMax = TimeSpan.FromSeconds(1200);

    [DataField]
    public float MidRoundChaosMatchingPower = 2f;

    [DataField]
    public float RoundStartChaosMatchingPower = 2f;

    /// <summary>Weight factor for an event whose chaos goes the other way from the target.</summary>
    [DataField]
    public float OppositeDirectionEventChance;

    [DataField]
    public float MidRoundSkipChance;

    [DataField]
    public float MidRoundSkipRange = 100f;

    /// <summary>Added to the event rate per second of round time.</summary>
    [DataField]
    public float SpeedRamping;

    /// <summary>Up to this share of the budget is held back when picking.</summary>
    [DataField]
    public float SaveChaosBudgetRange;

    [DataField]
    public bool NoRoundstartAntags;

    [DataField]
    public bool IgnoreIncompatible;

    [DataField]
    public bool IgnoreTimings;

    [DataField]
    public ProtoId<WeightedRandomPrototype> PrimaryAntagsWeightTable;

    [DataField]
    public ProtoId<WeightedRandomPrototype> RoundStartAntagsWeightTable;

    /// <summary>Event types never picked midround.</summary>
    [DataField]
    public List<string> DisallowedEvents = new();
}

/// <summary>
/// Queued change to the chaos score. Set replaces it and Add adds to it; it takes effect on the
/// rule's next active tick.
/// </summary>
public sealed record ChaosOperation(ChaosOperationType Operation, float Amount);

public enum ChaosOperationType : byte
{
    Set,
    Add
}
