// Stand-in for the base game's speech: Content.Shared.Speech (accents, what is heard) and Content.Shared.Animals.Components (parrot memory).
using Robust.Shared.Network;
using Robust.Shared.Prototypes;

namespace Content.Shared.Speech
{
    /// <summary>Raised on a speaker so its accents can rewrite what it says.</summary>
    public sealed class AccentGetEvent(EntityUid entity, string message) : EntityEventArgs
    {
        public EntityUid Entity { get; } = entity;
        public string Message { get; set; } = message;
    }

    /// <summary>Raised on each listener in range of something said.</summary>
    public sealed class ListenEvent(string message, EntityUid source) : EntityEventArgs
    {
        public readonly string Message = message;
        public readonly EntityUid Source = source;
    }

    [RegisterComponent]
    public sealed partial class SpeechComponent : Component
    {
        [DataField]
        public ProtoId<SpeechSoundsPrototype>? SpeechSounds;

        /// <summary>The word for how it speaks ("says", "chirps").</summary>
        [DataField]
        public string SpeechVerb = "Default";
    }

    [Prototype("speechSounds")]
    public sealed partial class SpeechSoundsPrototype : IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;
    }
}

namespace Content.Shared.Animals.Components
{
    /// <summary>Lines a parrot heard, by whom.</summary>
    [RegisterComponent]
    public sealed partial class ParrotMemoryComponent : Component
    {
        [DataField]
        public List<SpeechMemory> SpeechMemories = new();

        [DataField]
        public int MaxSpeechMemory = 50;

        [DataField]
        public float LearnChance = 0.6f;

        [DataField]
        public TimeSpan LearnCooldown = TimeSpan.FromMinutes(1);

        [DataField]
        public int MinEntryLength = 4;

        [DataField]
        public int MaxEntryLength = 50;

        public TimeSpan NextLearnInterval = TimeSpan.Zero;
    }

    public record struct SpeechMemory(NetUserId? NetUserId, string Message);
}
