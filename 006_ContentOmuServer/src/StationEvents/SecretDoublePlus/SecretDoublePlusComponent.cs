namespace Content.Omu.Server.StationEvents.SecretDoublePlus;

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
