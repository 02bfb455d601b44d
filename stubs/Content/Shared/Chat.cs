// Stand-in for the base game's chat: Content.Shared.Chat (chat kinds, speech events, emotes and their sounds; each emote is recorded and logged) and Content.Shared.Speech.Components.
using Content.Shared.Chat.Prototypes;
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Prototypes;

namespace Content.Shared.Chat
{
    public abstract class SharedChatSystem : EntitySystem
    {
        [Dependency] private readonly SharedAudioSystem _audio = default!;
        [Dependency] private readonly IPrototypeManager _proto = default!;

        /// <summary>Every emote performed, in order.</summary>
        public readonly List<(EntityUid Source, string Emote)> Emotes = new();

        /// <summary>Emotes with a chat line: a cancellable <see cref="BeforeEmoteEvent"/>, then <see cref="EmoteEvent"/>.</summary>
        public bool TryEmoteWithChat(EntityUid source, ProtoId<EmotePrototype> emote, ChatTransmitRange range = ChatTransmitRange.Normal,
            bool hideLog = false, string? nameOverride = null, bool ignoreActionBlocker = false, bool forceEmote = false)
        {
            if (!_proto.TryIndex(emote, out var proto))
                return false;
            var before = new BeforeEmoteEvent(source, proto);
            RaiseLocalEvent(source, before);
            if (before.Cancelled)
                return false;
            Emotes.Add((source, proto.ID));
            Log.Info($"{nameOverride ?? Name(source)} emotes {emote}");
            var ev = new EmoteEvent(proto);
            RaiseLocalEvent(source, ref ev);
            return true;
        }

        public bool TryEmoteWithoutChat(EntityUid uid, ProtoId<EmotePrototype> emote, bool ignoreActionBlocker = false)
            => TryEmoteWithChat(uid, emote, ChatTransmitRange.HideChat, true, null, ignoreActionBlocker);

        /// <summary>Plays the emote's sound from the set, if the set has one.</summary>
        public bool TryPlayEmoteSound(EntityUid uid, EmoteSoundsPrototype? proto, ProtoId<EmotePrototype> emote)
        {
            if (proto == null || !proto.Sounds.TryGetValue(emote, out var sound))
                return false;
            _audio.PlayPvs(sound, uid);
            return true;
        }
    }

    public enum InGameICChatType : byte
    {
        Speak,
        Emote,
        Whisper,
    }

    /// <summary>Raised on a speaker before its message goes out, for accents and the like to rewrite it.</summary>
    public sealed class TransformSpeechEvent(EntityUid sender, string message) : EntityEventArgs
    {
        public readonly EntityUid Sender = sender;
        public string Message = message;
    }

    /// <summary>Raised on an entity once it has said the message.</summary>
    public sealed class EntitySpokeEvent(EntityUid source, string message) : EntityEventArgs
    {
        public readonly EntityUid Source = source;
        public readonly string Message = message;
    }

    public enum ChatTransmitRange : byte
    {
        Normal,
        GhostRangeLimit,
        HideChat,
        NoGhosts,
    }

    public enum ChatChannel : ushort
    {
        Local,
        Whisper,
        Emotes,
        Server,
    }

    /// <summary>Raised on an entity that emoted.</summary>
    [ByRefEvent]
    public readonly record struct EmoteEvent(Content.Shared.Chat.Prototypes.EmotePrototype Emote);

    /// <summary>Raised on an entity about to emote; cancelling stops the emote.</summary>
    public sealed class BeforeEmoteEvent(EntityUid source, Content.Shared.Chat.Prototypes.EmotePrototype emote) : CancellableEntityEventArgs
    {
        public readonly EntityUid Source = source;
        public readonly Content.Shared.Chat.Prototypes.EmotePrototype Emote = emote;
    }
}

namespace Content.Shared.Chat.Prototypes
{
    /// <summary>The sounds a voice makes for each emote.</summary>
    [Prototype]
    public sealed partial class EmoteSoundsPrototype : IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;

        [DataField]
        public Dictionary<ProtoId<EmotePrototype>, SoundSpecifier> Sounds = new();

        /// <summary>Played for an emote with no sound of its own.</summary>
        [DataField]
        public SoundSpecifier? FallbackSound;

        /// <summary>Audio settings for every sound of the set, over the sounds' own.</summary>
        [DataField]
        public AudioParams? GeneralParams;
    }
}

namespace Content.Shared.Speech.Components
{
    /// <summary>A voice: the emote sounds it makes.</summary>
    [RegisterComponent]
    public sealed partial class VocalComponent : Component
    {
        [DataField]
        public ProtoId<EmoteSoundsPrototype>? EmoteSounds;

        [DataField]
        public ProtoId<EmotePrototype> ScreamId = "Scream";
    }
}

namespace Content.Shared.Chat.TypingIndicator
{
    public enum TypingIndicatorVisuals : byte
    {
        State,
    }

    public enum TypingIndicatorState : byte
    {
        None,
        Idle,
        Typing,
    }
}
