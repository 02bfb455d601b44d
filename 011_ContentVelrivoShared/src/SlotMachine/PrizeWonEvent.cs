using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.SlotMachine;

/// <summary>
/// Event raised when a slot machine awards a prize
/// </summary>
[ByRefEvent]
public readonly record struct PrizeWonEvent(ProtoId<PrizePrototype> Prize, EntityUid Machine);
