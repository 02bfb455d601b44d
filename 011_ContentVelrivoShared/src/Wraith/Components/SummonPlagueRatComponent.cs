/*
 * Networked component holding which rat prototype this entity summons.
 */
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Wraith.Components;

[RegisterComponent, NetworkedComponent]
public sealed partial class SummonPlagueRatComponent : Component
{
    /// <summary>
    /// Rat entity prototype; prototype data can override this default.
    /// </summary>
    [DataField]
    public EntProtoId RatProto = "MobPlagueRatSmall";
}
