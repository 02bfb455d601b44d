// Stand-in for the base game's chat: Content.Shared.Chat (emote sounds) and Content.Shared.Speech.Components.
using Content.Shared.Chat.Prototypes;
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Prototypes;

namespace Content.Shared.Chat
{
    public abstract class SharedChatSystem : EntitySystem
    {
        [Dependency] private readonly SharedAudioSystem _audio = default!;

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
