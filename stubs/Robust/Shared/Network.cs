// Stand-in for the engine's network ids and manager: Robust.Shared.Network.
namespace Robust.Shared.Network;

[Serializable]
public readonly record struct NetUserId(Guid UserId)
{
    public static implicit operator Guid(NetUserId id) => id.UserId;
    public static explicit operator NetUserId(Guid id) => new(id);
    public override string ToString() => UserId.ToString();
}

public interface INetManager
{
    bool IsServer { get; }
    bool IsClient { get; }

    /// <summary>Makes a message type known; received messages of it go to <paramref name="rxCallback"/>.</summary>
    void RegisterNetMessage<T>(Action<T>? rxCallback = null) where T : NetMessage, new();

    /// <summary>A new message of a registered type.</summary>
    T CreateNetMessage<T>() where T : NetMessage, new();
}

/// <summary>The server side: this process is always the server and never a client.</summary>
public sealed class ServerNetManager : INetManager
{
    private readonly Dictionary<Type, Delegate?> _messages = new();

    public bool IsServer => true;
    public bool IsClient => false;

    public void RegisterNetMessage<T>(Action<T>? rxCallback = null) where T : NetMessage, new()
        => _messages[typeof(T)] = rxCallback;

    public T CreateNetMessage<T>() where T : NetMessage, new()
        => _messages.ContainsKey(typeof(T)) ? new T() : throw new InvalidOperationException($"{typeof(T).Name} is not a registered net message.");
}

public enum MsgGroups : byte
{
    Error,
    Core,
    Entity,
    String,
    Command,
    EntityEvent,
}

/// <summary>A message sent outside the entity event bus.</summary>
public abstract class NetMessage
{
    public virtual string MsgName => GetType().Name;
    public abstract MsgGroups MsgGroup { get; }
    public virtual Lidgren.Network.NetDeliveryMethod DeliveryMethod => Lidgren.Network.NetDeliveryMethod.ReliableOrdered;
    public abstract void ReadFromBuffer(Lidgren.Network.NetIncomingMessage buffer, Robust.Shared.Serialization.IRobustSerializer serializer);
    public abstract void WriteToBuffer(Lidgren.Network.NetOutgoingMessage buffer, Robust.Shared.Serialization.IRobustSerializer serializer);
}

/// <summary>A player's connection; network events sent on it reach that player.</summary>
public interface INetChannel
{
    NetUserId UserId { get; }
}

/// <summary>The one HTTP client the server shares.</summary>
public interface IHttpClientHolder
{
    System.Net.Http.HttpClient Client { get; }
}

public sealed class HttpClientHolder : IHttpClientHolder
{
    public System.Net.Http.HttpClient Client { get; } = new();
}
