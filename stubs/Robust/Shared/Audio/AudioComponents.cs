// Stand-in for the engine's audio entities: Robust.Shared.Audio.Components (auxiliary effects, flags).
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

        /// <summary>How it was played.</summary>
        public AudioParams Params;

        /// <summary>The auxiliary effect entity the sound goes through.</summary>
        public EntityUid? Auxiliary;
    }
}
