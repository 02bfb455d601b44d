// Stand-in for the base game's sound emitters: Content.Shared.Sound.Components (the sound they hold; one used in hand plays it).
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

namespace Content.Shared.Sound
{
    using Content.Shared.Interaction.Events;
    using Content.Shared.Sound.Components;

    public sealed class SharedEmitSoundSystem : EntitySystem
    {
        [Dependency] private readonly Robust.Shared.Audio.Systems.SharedAudioSystem _audio = default!;

        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<EmitSoundOnUseComponent, UseInHandEvent>((uid, comp, args) =>
            {
                _audio.PlayPvs(comp.Sound, uid);
                args.Handled = true;
            });
        }
    }
}
