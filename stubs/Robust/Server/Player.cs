// Stand-in for the engine's server player manager: Robust.Server.Player. Players connect through this API, not a socket.
using System.Diagnostics.CodeAnalysis;
using Robust.Shared.Enums;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Network;
using Robust.Shared.Player;

namespace Robust.Shared.Player
{
    /// <summary>On the entity a player's session is attached to.</summary>
    [RegisterComponent]
    public sealed partial class ActorComponent : ActorComponentBase;
}

namespace Robust.Server.Player
{
    public interface IPlayerManager : ISharedPlayerManager
    {
        ICommonSession Connect(NetUserId userId, string name);
        void JoinGame(ICommonSession session);
        void SetAttachedEntity(ICommonSession session, EntityUid? uid);
        void Disconnect(ICommonSession session);
    }

    public sealed class PlayerManager : IPlayerManager, INetworkOutbox
    {
        [Dependency] private readonly IEntityManager _entities = default!;

        private readonly Dictionary<NetUserId, Session> _sessions = new();

        public ICommonSession[] Sessions => _sessions.Values.ToArray();
        public int PlayerCount => _sessions.Count;
        public EntityUid? LocalEntity => null;
        public event EventHandler<SessionStatusEventArgs>? PlayerStatusChanged;

        private sealed class Session(NetUserId userId, string name) : ICommonSession, INetChannel
        {
            public INetChannel Channel => this;
            public NetUserId UserId { get; } = userId;
            public string Name { get; } = name;
            public SessionStatus Status { get; set; } = SessionStatus.Connecting;
            public EntityUid? AttachedEntity { get; set; }
            public DateTime ConnectedTime { get; } = DateTime.UtcNow;
            public readonly List<object> Outbox = new();
            public override string ToString() => Name;
        }

        private void SetStatus(Session session, SessionStatus status)
        {
            var old = session.Status;
            session.Status = status;
            PlayerStatusChanged?.Invoke(this, new SessionStatusEventArgs(session, old, status));
        }

        public ICommonSession Connect(NetUserId userId, string name)
        {
            if (_sessions.ContainsKey(userId))
                throw new InvalidOperationException($"{name} is already connected.");
            var session = new Session(userId, name);
            _sessions[userId] = session;
            SetStatus(session, SessionStatus.Connecting);
            SetStatus(session, SessionStatus.Connected);
            return session;
        }

        public void JoinGame(ICommonSession session) => SetStatus((Session) session, SessionStatus.InGame);

        public void SetAttachedEntity(ICommonSession session, EntityUid? uid)
        {
            var s = (Session) session;
            if (s.AttachedEntity is { } old && _entities.EntityExists(old))
            {
                _entities.RemoveComponent<ActorComponent>(old);
                _entities.RaiseLocalEvent(old, new PlayerDetachedEvent(old, session), true);
            }

            s.AttachedEntity = uid;
            if (uid is not { } entity)
                return;
            // The entity's current player is always detached here, unlike the engine, which does
            // so only when forced and otherwise refuses the attach.
            if (_entities.TryGetComponent<ActorComponent>(entity, out var other))
                SetAttachedEntity(other.PlayerSession, null);
            var actor = new ActorComponent { PlayerSession = session };
            _entities.AddComponent(entity, actor);
            _entities.RaiseLocalEvent(entity, new PlayerAttachedEvent(entity, session), true);
        }

        public void Disconnect(ICommonSession session)
        {
            var s = (Session) session;
            SetAttachedEntity(session, null);
            SetStatus(s, SessionStatus.Disconnected);
            _sessions.Remove(s.UserId);
        }

        public bool TryGetSessionById(NetUserId? user, [NotNullWhen(true)] out ICommonSession? session)
        {
            session = user is { } u && _sessions.TryGetValue(u, out var s) ? s : null;
            return session != null;
        }

        public bool TryGetSessionByUsername(string username, [NotNullWhen(true)] out ICommonSession? session)
        {
            session = _sessions.Values.FirstOrDefault(s => string.Equals(s.Name, username, StringComparison.OrdinalIgnoreCase));
            return session != null;
        }

        public bool TryGetSessionByEntity(EntityUid uid, [NotNullWhen(true)] out ICommonSession? session)
        {
            session = _sessions.Values.FirstOrDefault(s => s.AttachedEntity == uid);
            return session != null;
        }

        public ICommonSession GetSessionById(NetUserId user) => _sessions[user];

        public void Send(object message, IEnumerable<ICommonSession>? recipients)
        {
            // Messages are only stored in each session's outbox, never sent over a network; with
            // no recipients given, only sessions in the game get them.
            foreach (var session in recipients ?? _sessions.Values.Where(s => s.Status == SessionStatus.InGame))
                ((Session) session).Outbox.Add(message);
        }

        public IReadOnlyList<object> Sent(ICommonSession session) => ((Session) session).Outbox;
    }
}
