// Stand-in for the network library's message buffers: Lidgren.Network. A buffer is a byte stream written and read in order.
namespace Lidgren.Network;

public enum NetDeliveryMethod : byte
{
    Unknown = 0,
    Unreliable = 1,
    UnreliableSequenced = 2,
    ReliableUnordered = 34,
    ReliableSequenced = 35,
    ReliableOrdered = 67,
}

public class NetBuffer
{
    protected readonly MemoryStream Stream = new();
    public byte[] Data => Stream.ToArray();
}

public sealed class NetOutgoingMessage : NetBuffer
{
    public void Write(string value)
    {
        using var writer = new BinaryWriter(Stream, System.Text.Encoding.UTF8, true);
        writer.Write(value);
    }
}

public sealed class NetIncomingMessage : NetBuffer
{
    public NetIncomingMessage(byte[] data)
    {
        Stream.Write(data);
        Stream.Position = 0;
    }

    public string ReadString()
    {
        using var reader = new BinaryReader(Stream, System.Text.Encoding.UTF8, true);
        return reader.ReadString();
    }
}
