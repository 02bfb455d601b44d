// Stand-in for the base game's sleeping: Content.Shared.Bed.Sleep.
using Robust.Shared.Prototypes;

namespace Content.Shared.Bed.Sleep;

/// <summary>Raised on an entity about to fall asleep; cancelling keeps it awake.</summary>
[ByRefEvent]
public record struct TryingToSleepEvent(EntityUid uid, bool Cancelled = false);

public sealed class SleepingSystem : EntitySystem
{
    /// <summary>The status effect that holds someone asleep against their will.</summary>
    public static readonly EntProtoId StatusEffectForcedSleeping = "StatusEffectForcedSleeping";
}
