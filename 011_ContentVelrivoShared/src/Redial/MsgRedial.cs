/*
 * Network message that carries a single address string. ReadFromBuffer reads only that string and
 * WriteToBuffer writes only that string, so both sides must agree on this one-field layout.
 */
using Lidgren.Network;
using Robust.Shared.Network;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Redial;

public sealed class MsgRedial : NetMessage
{
    public string Address = string.Empty;

    public override MsgGroups MsgGroup => MsgGroups.Entity;

    public override void ReadFromBuffer(NetIncomingMessage buffer, IRobustSerializer serializer)
    {
        Address = buffer.ReadString();
    }

    public override void WriteToBuffer(NetOutgoingMessage buffer, IRobustSerializer serializer)
    {
        buffer.Write(Address);
    }

    /// <summary>
    /// Reliable ordered delivery means the address is resent if lost and arrives in order.
    /// </summary>
    public override NetDeliveryMethod DeliveryMethod => NetDeliveryMethod.ReliableOrdered;
}
