using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Xenobiology.XenobiologyBountyConsole;

/// <summary>
/// A xenobiology bounty.
/// </summary>
[Prototype]
[NetSerializable, Serializable]
public sealed class XenobiologyBountyPrototype : IPrototype
{
    /// <summary>
    /// The items required to complete this bounty.
    /// </summary>
    [DataField(required: true)]
    public List<XenobiologyBountyItemEntry> Entries = [];

    /// <summary>
    /// Filled from the prototype's id when content files are loaded. The private setter leaves
    /// assignment to loading, and default! only silences the null warning before then.
    /// </summary>
    [IdDataField]
    public string ID { get; private set; } = default!;

    /// <summary>
    /// The ID prefix used when printing this bounty (e.g. "XB").
    /// </summary>
    [DataField]
    public string IdPrefix = "XB";

    /// <summary>
    /// The amount of points awarded for completing this bounty.
    /// </summary>
    [DataField(required: true)]
    public float PointsAwarded;

    /// <summary>
    /// The bounty group this bounty belongs to.
    /// </summary>
    [DataField]
    public ProtoId<XenobioBountyGroupPrototype> Group = "XenobioBounty";
}
