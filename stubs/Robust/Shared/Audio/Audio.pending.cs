// Stand-in for the engine's audio entities and system: Robust.Shared.Audio.Components and .Systems (auxiliary effects, flags).
using Robust.Shared.GameObjects;

namespace Robust.Shared.Audio.Components
{
    [Flags]
    public enum AudioFlags : byte
    {
        None = 0,
        GridAudio = 1 << 0,
        NoOcclusion = 1 << 1,
    }

    /// <summary>A playing sound.</summary>
    [RegisterComponent]
    public sealed partial class AudioComponent : Component
    {
        public AudioFlags Flags;

        /// <summary>The auxiliary effect entity the sound goes through.</summary>
        public EntityUid? Auxiliary;
    }
}

namespace Robust.Shared.Audio.Systems
{
    using Robust.Shared.Audio.Components;

    public class SharedAudioSystem : EntitySystem
    {
        /// <summary>Auxiliary effect entities by the id they were made under.</summary>
        public readonly Dictionary<string, EntityUid> Auxiliaries = new();

        /// <summary>Linear gain to decibels.</summary>
        public static float GainToVolume(float gain) => gain <= 0 ? float.NegativeInfinity : 20f * MathF.Log10(gain);

        public void SetAuxiliary(EntityUid uid, AudioComponent audio, EntityUid? auxUid)
        {
            audio.Auxiliary = auxUid;
            Dirty(uid, audio);
        }
    }
}
