// Stand-in for the base game's server chat: Content.Server.Chat (admin chat, station announcements; suicide named for event order only). Nothing is sent; each message is recorded and logged.
using Content.Shared.Chat;
using Robust.Shared.Audio;
using Content.Shared.Chat.Prototypes;
using Robust.Shared.Prototypes;
using Content.Server.Chat.Systems;
using Content.Shared.Damage.Systems;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Server.Chat.Managers
{
    public interface IChatManager
    {
        void SendAdminAnnouncement(string message);
        void SendAdminAlert(string message);
        void ChatMessageToOne(ChatChannel channel, string message, string wrappedMessage, EntityUid source, bool hideChat,
            Robust.Shared.Network.INetChannel client, Color? colorOverride = null, bool recordReplay = false, string? audioPath = null, float audioVolume = 0, Robust.Shared.Network.NetUserId? author = null);
    }

    public sealed class ChatManager : IChatManager
    {
        [Dependency] private readonly ILogManager _log = default!;

        public readonly List<string> AdminAnnouncements = new();
        public readonly List<string> AdminAlerts = new();

        /// <summary>Private lines sent to one player, with the channel they went to.</summary>
        public readonly List<(Robust.Shared.Network.INetChannel Client, ChatChannel Channel, string Message, Color? Color)> Private = new();

        public void ChatMessageToOne(ChatChannel channel, string message, string wrappedMessage, EntityUid source, bool hideChat,
            Robust.Shared.Network.INetChannel client, Color? colorOverride = null, bool recordReplay = false, string? audioPath = null, float audioVolume = 0, Robust.Shared.Network.NetUserId? author = null)
        {
            Private.Add((client, channel, message, colorOverride));
            _log.GetSawmill("chat").Info($"to one ({channel}): {wrappedMessage}");
        }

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
        [Dependency] private readonly EntityLookupSystem _lookup = default!;
        [Dependency] private readonly SharedTransformSystem _transform = default!;

        /// <summary>How far a spoken line is heard.</summary>
        public const float VoiceRange = 10f;

        public readonly List<StationAnnouncement> Announcements = new();

        /// <summary>What was said or emoted in game, after accents: speaker, kind, text.</summary>
        public readonly List<(EntityUid Source, InGameICChatType Type, string Message)> Said = new();

        /// <summary>Says or emotes a line; a spoken line takes the speaker's accent and is heard by everyone in voice range.</summary>
        public void TrySendInGameICMessage(EntityUid source, string message, InGameICChatType desiredType, bool hideChat,
            bool hideLog = false, Robust.Shared.Console.IConsoleShell? shell = null, Robust.Shared.Player.ICommonSession? player = null,
            string? nameOverride = null, bool checkRadioPrefix = true, bool ignoreActionBlocker = false)
        {
            // This stub ignores nameOverride, checkRadioPrefix and ignoreActionBlocker, unlike the
            // game's chat system, which uses them to rename the speaker, send radio-prefixed lines
            // over the radio and skip the check that the speaker can talk or emote.
            if (desiredType == InGameICChatType.Speak)
            {
                var transform = new TransformSpeechEvent(source, message);
                RaiseLocalEvent(source, transform);
                var accent = new Content.Shared.Speech.AccentGetEvent(source, transform.Message);
                RaiseLocalEvent(source, accent);
                message = accent.Message;
            }
            Said.Add((source, desiredType, message));
            Log.Info($"{ToPrettyString(source)} {desiredType}: {message}");
            if (desiredType != InGameICChatType.Speak)
                return;
            RaiseLocalEvent(source, new EntitySpokeEvent(source, message));
            foreach (var listener in _lookup.GetEntitiesInRange(_transform.GetMapCoordinates(source), VoiceRange))
            {
                if (listener != source)
                    RaiseLocalEvent(listener, new Content.Shared.Speech.ListenEvent(message, source));
            }
        }


        public void DispatchStationAnnouncement(EntityUid source, string message, string? sender = null,
            bool playDefaultSound = true, SoundSpecifier? announcementSound = null, Color? colorOverride = null)
        {
            // This stub ignores playDefaultSound and announcementSound, so no sound plays, unlike
            // the game's chat system, which plays the announcement sound unless told not to.
            Announcements.Add(new StationAnnouncement(source, message, sender, colorOverride));
            Log.Info($"station announcement to {ToPrettyString(source)} from {sender}: {message}");
        }
    }
}

namespace Content.Server.Chat
{
    public sealed class SuicideSystem : EntitySystem;


    /// <summary>Emotes, such as a scream, when hurt.</summary>
    [RegisterComponent]
    public sealed partial class EmoteOnDamageComponent : Component
    {
        [DataField]
        public float EmoteChance = 0.5f;

        [DataField]
        public TimeSpan EmoteCooldown = TimeSpan.FromSeconds(2);

        [DataField]
        public HashSet<ProtoId<EmotePrototype>> Emotes = new();

        [ViewVariables]
        public TimeSpan LastEmoteTime = TimeSpan.Zero;
    }

    public sealed class EmoteOnDamageSystem : EntitySystem
    {
        [Dependency] private readonly IGameTiming _timing = default!;
        [Dependency] private readonly IRobustRandom _random = default!;
        [Dependency] private readonly ChatSystem _chat = default!;

        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<EmoteOnDamageComponent, DamageChangedEvent>(OnDamage);
        }

        private void OnDamage(Entity<EmoteOnDamageComponent> ent, ref DamageChangedEvent args)
        {
            var now = _timing.CurTime;
            if (!args.DamageIncreased || ent.Comp.Emotes.Count == 0 || now < ent.Comp.LastEmoteTime + ent.Comp.EmoteCooldown || !_random.Prob(ent.Comp.EmoteChance))
                return;
            if (_chat.TryEmoteWithChat(ent, _random.Pick(ent.Comp.Emotes.ToList())))
                ent.Comp.LastEmoteTime = now;
        }
    }
}
