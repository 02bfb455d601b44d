using Robust.Shared.GameObjects;

namespace Content.Velrivo.Common.Traitor;

/// <summary>
/// Raised an entity that is about to gain an uplink to get items it needs and extra objectives and etc
/// </summary>
[ByRefEvent]
public record struct SetupUplinkEvent
{
    public EntityUid User;
    public string BriefingEntry;
    public string BriefingEntryShort;
    /// <summary>
    /// Passed by reference, so flags and briefings set by subscribers reach the raiser.
    /// </summary>
    public bool Handled;
}
