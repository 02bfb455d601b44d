/*
 * Immutable pick candidate that is compared by reference when used as a dictionary key.
 */
using Robust.Shared.Prototypes;

namespace Content.Omu.Server.StationEvents.SecretDoublePlus;

public sealed class SelectedEvent(EntityPrototype proto, float weight, float chaosScore, int minPlayers)
{
    public readonly EntityPrototype Proto = proto;
    public readonly float Weight = weight;
    public readonly float ChaosScore = chaosScore;
    public readonly int MinPlayers = minPlayers;
}
