using Robust.Shared.Audio;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent]
[NetworkedComponent]
public sealed partial class ModSoundModuleComponent : Component
{
    /// <summary>
    /// Sound that gets played when the mod's sound effects module actives
    /// </summary>
    [DataField("sound", required: true)] public SoundSpecifier Sound = default!;
}
