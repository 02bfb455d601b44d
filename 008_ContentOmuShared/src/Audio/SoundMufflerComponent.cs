namespace Content.Omu.Shared.Audio;

/// <summary>
/// Requires <see cref="HearingPressureComponent"/> on a player to actually muffle them.
/// </summary>
[RegisterComponent]
public sealed partial class SoundMufflerComponent : Component
{
    /// <summary>
    /// Prototypes may override this; 1.5 applies when the field is omitted.
    /// </summary>
    [DataField]
    public float Weight = 1.5f;
}
