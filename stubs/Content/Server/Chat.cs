// Stand-in for the base game's server chat: Content.Server.Chat (admin chat, station announcements; suicide named for event order only). Nothing is sent; each message is recorded and logged.
using Content.Shared.Chat;
using Robust.Shared.Audio;

namespace Content.Server.Chat.Managers
{
    public interface IChatManager
    {
        void SendAdminAnnouncement(string message);
        void SendAdminAlert(string message);
    }

    public sealed class ChatManager : IChatManager
    {
        [Dependency] private readonly ILogManager _log = default!;

        public readonly List<string> AdminAnnouncements = new();
        public readonly List<string> AdminAlerts = new();

        public void SendAdminAnnouncement(string message)
        {
            AdminAnnouncements.Add(message);
            _log.GetSawmill("chat").Info($"admin announcement: {message}");
        }

        public void SendAdminAlert(string message)
        {
            AdminAlerts.Add(message);
            _log.GetSawmill("chat").Info($"admin alert: {message}");
        }
    }
}

namespace Content.Server.Chat.Systems
{
    public sealed record StationAnnouncement(EntityUid Station, string Message, string? Sender, Color? Color);

    public sealed class ChatSystem : SharedChatSystem
    {
        public readonly List<StationAnnouncement> Announcements = new();

        public void DispatchStationAnnouncement(EntityUid source, string message, string? sender = null,
            bool playDefaultSound = true, SoundSpecifier? announcementSound = null, Color? colorOverride = null)
        {
            Announcements.Add(new StationAnnouncement(source, message, sender, colorOverride));
            Log.Info($"station announcement to {ToPrettyString(source)} from {sender}: {message}");
        }
    }
}

namespace Content.Server.Chat
{
    public sealed class SuicideSystem : EntitySystem;
}
