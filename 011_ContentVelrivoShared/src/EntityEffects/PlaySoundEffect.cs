/*
 * Defines an entity effect type whose only configured data is a sound, and which supplies no
 * guidebook text.
 */
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Content.Shared.EntityEffects;

namespace Content.Velrivo.Shared.EntityEffects;

public sealed partial class PlaySoundEffect : EntityEffectBase<PlaySoundEffect>
{
    /// <summary>
    /// Required in data, so `default!` only suppresses the null warning until deserialization fills
    /// it.
    /// </summary>
    [DataField(required: true)]
    public SoundSpecifier Sound = default!;

    /// <summary>
    /// Null means no guidebook line.
    /// </summary>
    public override string? EntityEffectGuidebookText(IPrototypeManager prototype, IEntitySystemManager entSys) => null;
}
