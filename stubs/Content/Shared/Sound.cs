// Stand-in for the base game's sound emitters: Content.Shared.Sound.Components (only the sound they hold).
using Robust.Shared.Audio;

namespace Content.Shared.Sound.Components
{
    public abstract partial class BaseEmitSoundComponent : Component
    {
        [DataField]
        public SoundSpecifier? Sound;
    }

    /// <summary>Plays its sound when used in hand.</summary>
    [RegisterComponent]
    public sealed partial class EmitSoundOnUseComponent : BaseEmitSoundComponent;

    /// <summary>Plays its sound when activated.</summary>
    [RegisterComponent]
    public sealed partial class EmitSoundOnActivateComponent : BaseEmitSoundComponent;
}
