using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.Devil;

/// <summary>
/// Component than indicates that entity is waiting for the contract signing.
/// </summary>
[RegisterComponent]
public sealed partial class PendingHandshakeComponent : Component
{
    /// <summary>
    /// Entity that offered the contract; stays null until one is assigned.
    /// </summary>
    [DataField]
    public EntityUid? Offerer = null;

    [DataField]
    public TimeSpan ExpiryTime = TimeSpan.Zero;
}
