using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.SlotMachine;

/// <summary>
/// A prize a slot or claw machine can give.
/// </summary>
[Prototype]
public sealed class PrizePrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;

    [DataField]
    public EntProtoId? Spawn;
}
