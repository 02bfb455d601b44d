using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Xenobiology.XenobiologyBountyConsole;

/// <summary>
/// An item a bounty asks for.
/// </summary>
[DataDefinition, Serializable, NetSerializable]
public sealed partial class XenobiologyBountyItemEntry
{
    [DataField(required: true)]
    public EntProtoId Entity;

    [DataField]
    public int Amount = 1;
}

/// <summary>
/// A group of bounties.
/// </summary>
[Prototype]
public sealed class XenobioBountyGroupPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;
}
