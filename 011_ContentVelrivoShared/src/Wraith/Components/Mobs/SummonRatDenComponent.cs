using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.Wraith.Components.Mobs;

[RegisterComponent, NetworkedComponent]
public sealed partial class SummonRatDenComponent : Component
{
    /// <summary>
    ///     Rat den entity created by the action
    /// </summary>
    [DataField]
    public EntityUid? RatDenUid;

    /// <summary>
    ///     What entity to spawn as the den.
    /// </summary>
    [DataField]
    public EntProtoId RatDen = "RatDen";
}
