using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.SlaughterDemon.Items;

/// <summary>
///     Used for the Slaughter Demon Vessel item so the person who injected themselves with it gets the effect
/// </summary>
[RegisterComponent]
public sealed partial class VialSummonComponent : Component
{
    /// <summary>
    ///     The entity that opened the vial.
    ///     Used to account for when the person who holds the vial dies and then someone picks it up and opens it.
    /// </summary>
    [DataField]
    public EntityUid? Summoner = null;

    /// <summary>
    ///     Whether or not the vial has been used.
    /// </summary>
    [DataField]
    public bool Used = false;
}
