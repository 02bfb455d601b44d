/*
 * Achievement condition data pairing a stack prototype with an amount, both required whenever the
 * condition is read from prototype data.
 */
using Content.Velrivo.Server.Achievements;
using Content.Shared.Stacks;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class CarryingStackCondition : AchievementCondition
{
    [DataField(required: true)]
    public ProtoId<StackPrototype> Stack;

    [DataField(required: true)]
    public int Amount;
}
