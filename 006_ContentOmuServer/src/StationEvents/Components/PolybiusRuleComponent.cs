using Content.Omu.Server.StationEvents.Events;
using Content.Shared.Cargo.Prototypes;
using Robust.Shared.Audio;
using Robust.Shared.Prototypes;

namespace Content.Omu.Server.StationEvents.Components;

/// <summary>
/// A station event that brings the Polybius cabinet aboard: delivered as a free cargo order, or swapped in
/// for an ordinary arcade.
/// </summary>
[RegisterComponent, Access(typeof(PolybiusRule))]
public sealed partial class PolybiusRuleComponent : Component
{
    /// <summary>
    /// The chance, from 0 to 1, that the cabinet comes as a cargo order rather than as a swapped arcade.
    /// </summary>
    [DataField]
    public float DeliveryChance = 0.5f;

    /// <summary>
    /// The cabinet that is ordered or swapped in.
    /// </summary>
    [DataField]
    public EntProtoId Prototype = "PolybiusArcade";

    [DataField]
    public LocId Product = "polybius-rule-order-product";

    [DataField]
    public LocId Approver = "polybius-rule-order-approver";

    [DataField]
    public LocId Requester = "polybius-rule-order-requester";

    [DataField]
    public LocId Reason = "polybius-rule-order-reason";

    /// <summary>
    /// Shown at the account's consoles, with the approver's name.
    /// </summary>
    [DataField]
    public LocId Popup = "polybius-rule-order-popup";

    /// <summary>
    /// The cost the radio broadcast names; the order itself is free.
    /// </summary>
    [DataField]
    public LocId Cost = "polybius-rule-order-cost";

    [DataField]
    public ProtoId<CargoAccountPrototype> Account = "Cargo";

    [DataField]
    public SoundSpecifier ApprovalSound = new SoundPathSpecifier("/Audio/Effects/Cargo/ping.ogg");
}
