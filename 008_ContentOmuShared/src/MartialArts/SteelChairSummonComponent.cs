/*
 * Networked state for the steel chair summon: the granted action, which chair prototype to spawn,
 * the chair currently tied to this entity, the shout line and the minimum recall distance.
 */
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;

namespace Content.Omu.Shared.MartialArts;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class SteelChairSummonComponent : Component
{
    [DataField, AutoNetworkedField]
    public EntityUid? ActionEntity;

    [DataField]
    public EntProtoId Action = "ActionSummonSteelChair";

    [DataField]
    public EntProtoId ChairPrototype = "ChairFoldingSteel";

    [DataField, AutoNetworkedField]
    public EntityUid? Chair;

    [DataField]
    public LocId SummonShout = "steel-chair-summon-shout";

    /// <summary>
    /// A tracked chair still within this distance of the performer blocks a new summon.
    /// </summary>
    [DataField]
    public float MinSummonDistance = 20f;
}
