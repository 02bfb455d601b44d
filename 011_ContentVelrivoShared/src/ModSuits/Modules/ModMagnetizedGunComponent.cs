using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Modsuit module that keeps track of a gun held in a slot of the wearer,
/// so it can be pulled back to the wearer when it leaves that slot.
/// </summary>
[RegisterComponent]
[NetworkedComponent]
[AutoGenerateComponentState(true)]
public sealed partial class ModMagnetizedGunComponent : Component
{
    /// <summary>
    /// Which slot the gun is magnetized to (e.g. "back").
    /// </summary>
    [DataField, AutoNetworkedField]
    public string Slot = "back";

    /// <summary>
    /// Entity wearing the suit.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid Wearer;

    /// <summary>
    /// When the gun started being out of its containment zone.
    /// </summary>
    [DataField, AutoNetworkedField]
    public TimeSpan? LooseSince;

    /// <summary>
    /// Whether we have just launched the gun away with an impulse.
    /// </summary>
    [DataField, AutoNetworkedField]
    public bool Launched;
}
