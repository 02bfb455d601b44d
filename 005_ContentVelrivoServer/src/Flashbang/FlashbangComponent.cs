using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Flashbang;

/// <summary>
/// Makes a projectile component flashbang.
/// </summary>
[RegisterComponent]
public sealed partial class FlashbangComponent : Component
{
    /// <summary>
    /// Time for which the entity will be stunned.
    /// </summary>
    [DataField]
    public float StunTime = 2;

    /// <summary>
    /// The minimum range at which the effect will take place.
    /// </summary>
    [DataField]
    public float MinProtectionRange = 0;

    /// <summary>
    /// Time for which the entity will be knocked down.
    /// </summary>
    [DataField]
    public float KnockdownTime = 10f;
}
