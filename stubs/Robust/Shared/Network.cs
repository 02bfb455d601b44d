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
}

/// <summary>The server side: this process is always the server and never a client.</summary>
public sealed class ServerNetManager : INetManager
{
    public bool IsServer => true;
    public bool IsClient => false;
}
