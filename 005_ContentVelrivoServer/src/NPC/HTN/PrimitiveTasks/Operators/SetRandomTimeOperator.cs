/*
 * Each update picks a random duration between MinSeconds and MaxSeconds, adds it to the current
 * game time and stores that absolute deadline on the blackboard under TargetKey, finishing at
 * once.
 */
using Content.Server.NPC;
using Content.Server.NPC.HTN;
using Content.Server.NPC.HTN.PrimitiveTasks;
using Robust.Shared.Random;
using Robust.Shared.IoC;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Timing;

namespace Content.Velrivo.Server.NPC.HTN.PrimitiveTasks.Operators;

/// <summary>
/// Sets a timeSpan to a random time
/// </summary>
public sealed partial class SetRandomTimeOperator : HTNOperator
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly IRobustRandom _random = default!;

    [DataField( required: true)]
    public string TargetKey = string.Empty;

    /// <summary>
    /// Left unset, this stays 0, so the delay runs from zero up to MaxSeconds.
    /// </summary>
    [DataField]
    public float MinSeconds;

    [DataField(required: true)]
    public float MaxSeconds;

    public override HTNOperatorStatus Update(NPCBlackboard blackboard, float frameTime)
    {
        var setTime =  TimeSpan.FromSeconds(_random.NextFloat(MinSeconds, MaxSeconds));
        // With CurTime at 100 s, MinSeconds 2 and MaxSeconds 5, the stored value falls between 102
        // s and 105 s.
        blackboard.SetValue(TargetKey, _timing.CurTime + setTime);
        return HTNOperatorStatus.Finished;
    }
}
