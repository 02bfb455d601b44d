// Stand-in for the base game's play time trackers: Content.Shared.Players.PlayTimeTracking.
using Robust.Shared.Prototypes;

namespace Content.Shared.Players.PlayTimeTracking;

[Prototype]
public sealed class PlayTimeTrackerPrototype : IPrototype
{
    [IdDataField] public string ID { get; private set; } = default!;
}
