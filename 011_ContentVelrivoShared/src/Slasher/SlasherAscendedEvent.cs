using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.Slasher;

/// <summary>
/// Event which gets raised when a slasher becomes an ascended slasher
/// </summary>
public sealed class SlasherAscendedEvent : EntityEventArgs
{
    /// <summary>
    /// Readonly, so event handlers cannot change which slasher ascended.
    /// </summary>
    public readonly EntityUid Slasher;
    public SlasherAscendedEvent(EntityUid slasher)
    {
        Slasher = slasher;
    }
}
