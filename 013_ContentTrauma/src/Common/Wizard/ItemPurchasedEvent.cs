namespace Content.Trauma.Common.Wizard;

/// <summary>
///     Fires when a merchant purchases an item and provides the buyer.
/// </summary>

public sealed class ItemPurchasedEvent(EntityUid buyer) : EntityEventArgs
{
    /// <summary>
    /// Not marked NetSerializable, so this event cannot be sent over the network.
    /// </summary>
    public EntityUid Buyer = buyer;
}
