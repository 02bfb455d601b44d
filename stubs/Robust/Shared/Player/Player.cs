// Stand-in for the engine's player sessions: Robust.Shared.Player. Players join through IPlayerManager, not a network.
using Robust.Shared.GameObjects;
using Robust.Shared.Network;

namespace Robust.Shared.Enums
{
    public enum SessionStatus : byte
    {
        Zombie = 0,
        Connecting,
        Connected,
        InGame,
        Disconnected,
    }
}

namespace Robust.Shared.Player
{
    using Robust.Shared.Enums;

    public interface ICommonSession
    {
        NetUserId UserId { get; }
        string Name { get; }
        SessionStatus Status { get; }
        EntityUid? AttachedEntity { get; }
        DateTime ConnectedTime { get; }
        INetChannel Channel { get; }
    }

    public sealed class SessionStatusEventArgs(ICommonSession session, SessionStatus oldStatus, SessionStatus newStatus) : EventArgs
    {
        public ICommonSession Session { get; } = session;
        public SessionStatus OldStatus { get; } = oldStatus;
        public SessionStatus NewStatus { get; } = newStatus;
    }

    /// <summary>Raised on an entity when a player's session is attached to it.</summary>
    public sealed class PlayerAttachedEvent(EntityUid entity, ICommonSession player) : EntityEventArgs
    {
        public EntityUid Entity { get; } = entity;
        public ICommonSession Player { get; } = player;
    }

    /// <summary>Raised on an entity when a player's session leaves it.</summary>
    public sealed class PlayerDetachedEvent(EntityUid entity, ICommonSession player) : EntityEventArgs
    {
        public EntityUid Entity { get; } = entity;
        public ICommonSession Player { get; } = player;
    }

    public interface ISharedPlayerManager
    {
        ICommonSession[] Sessions { get; }
        int PlayerCount { get; }
        event EventHandler<SessionStatusEventArgs>? PlayerStatusChanged;
        bool TryGetSessionById(NetUserId? user, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out ICommonSession? session);
        bool TryGetSessionByUsername(string username, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out ICommonSession? session);
        bool TryGetSessionByEntity(EntityUid uid, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out ICommonSession? session);
        ICommonSession GetSessionById(NetUserId user);

        /// <summary>The entity of the player at this machine; a server has none.</summary>
        EntityUid? LocalEntity { get; }
    }
}
