// Stand-in for the base game's chat: Content.Shared.Chat (speech events, emotes and their sounds; each emote is recorded and logged) and Content.Shared.Speech.Components.
using Content.Shared.Chat.Prototypes;
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Prototypes;

namespace Content.Shared.Chat
{
    public enum ChatTransmitRange : byte
    {
        Normal,
        GhostRangeLimit,
        HideChat,
        NoGhosts,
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

    public abstract class SharedChatSystem : EntitySystem
    {
        [Dependency] private readonly SharedAudioSystem _audio = default!;
        [Dependency] private readonly IPrototypeManager _prototypes = default!;

        /// <summary>Every emote performed, in order.</summary>
        public readonly List<(EntityUid Source, string Emote)> Emotes = new();

        /// <summary>Performs the emote; false when there is no such emote.</summary>
        public bool TryEmoteWithChat(EntityUid source, ProtoId<EmotePrototype> emote, ChatTransmitRange range = ChatTransmitRange.Normal,
            bool hideLog = false, string? nameOverride = null, bool ignoreActionBlocker = false, bool forceEmote = false)
        {
            if (!_prototypes.HasIndex(emote))
                return false;
            Emotes.Add((source, emote));
            Log.Info($"{nameOverride ?? Name(source)} emotes {emote}");
            return true;
        }

        /// <summary>Plays the emote's sound from the set, if the set has one.</summary>
        public bool TryPlayEmoteSound(EntityUid uid, EmoteSoundsPrototype? proto, ProtoId<EmotePrototype> emote)
        {
            if (proto == null || !proto.Sounds.TryGetValue(emote, out var sound))
                return false;
            _audio.PlayPvs(sound, uid);
            return true;
        }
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
