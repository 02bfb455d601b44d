/*
 * Achievement condition that is met by winning any of the listed slot-machine prizes, which must
 * be configured.
 */
using Content.Velrivo.Shared.SlotMachine;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.Achievements.Conditions;

[DataDefinition]
public sealed partial class PrizeWonCondition : AchievementCondition
{
    [DataField(required: true)]
    public List<ProtoId<PrizePrototype>> Prizes = [];
}
