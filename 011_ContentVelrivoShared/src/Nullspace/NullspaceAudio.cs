/*
 * Declares three network-serializable entity events for the nullspace feature, a static catalogue
 * of its sounds, and helpers that build AudioParams. Global makes non-spatial parameters from a
 * linear gain, pitch and loop flag. Positional adds distance attenuation, taking its distances in
 * meters and dividing them by NullspaceParams.Cell. Sounds are either fixed file paths or named
 * sound collections, and Reverb holds an effect name rather than a sound.
 */
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Network;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Nullspace;

[Serializable, NetSerializable]
public sealed class NullspaceStartEvent : EntityEventArgs;

/// <summary>
/// Carries a view direction as two floats, Yaw and Pitch, set from the primary constructor.
/// </summary>
[Serializable, NetSerializable]
public sealed class NullspaceLookEvent(float yaw, float pitch) : EntityEventArgs
{
    public float Yaw = yaw;
    public float Pitch = pitch;
}

/// <summary>
/// Carries a single duration, in seconds, as a float.
/// </summary>
[Serializable, NetSerializable]
public sealed class NullspaceSilenceEvent(float seconds) : EntityEventArgs
{
    public float Seconds = seconds;
}

public static class NullspaceAudio
{
    /// <summary>
    /// Gain is linear and converted through GainToVolume, so a gain of 1 keeps the default level. A
    /// pitch of 1 leaves the playback rate unchanged, and loop false plays the sound once.
    /// </summary>
    public static AudioParams Global(float gain, float pitch = 1f, bool loop = false)
        => AudioParams.Default
            .WithVolume(SharedAudioSystem.GainToVolume(gain))
            .WithPitchScale(pitch)
            .WithLoop(loop);

    /// <summary>
    /// Both reference and max distance are divided by NullspaceParams.Cell, so callers pass meters.
    /// With the defaults, attenuation starts at 1.5 m and is capped at 40 m, each scaled by Cell.
    /// Rolloff is passed through unchanged.
    /// </summary>
    public static AudioParams Positional(float gain, float pitch = 1f,
        float referenceMeters = 1.5f, float rolloff = 1f,
        float maxMeters = 40f, bool loop = false)
        => AudioParams.Default
            .WithVolume(SharedAudioSystem.GainToVolume(gain))
            .WithPitchScale(pitch)
            .WithReferenceDistance(referenceMeters / NullspaceParams.Cell)
            .WithRolloffFactor(rolloff)
            .WithMaxDistance(maxMeters / NullspaceParams.Cell)
            .WithLoop(loop);

    /// <summary>
    /// A reverb preset name string, not a sound path.
    /// </summary>
    public const string Reverb = "NullspaceCorridor";

    public static readonly SoundSpecifier HonkDistorted =
        new SoundPathSpecifier("/Audio/_Velrivo/Nullspace/honk_distorted.ogg");

    public static readonly SoundSpecifier Chime =
        new SoundPathSpecifier("/Audio/_Velrivo/Nullspace/windchime.ogg");

    /// <summary>
    /// A collection specifier names a prototype group, and one of its sounds is picked when played.
    /// </summary>
    public static readonly SoundSpecifier Stinger =
        new SoundCollectionSpecifier("NullspaceHorror");

    public static readonly SoundSpecifier LightOff =
        new SoundPathSpecifier("/Audio/_Velrivo/Nullspace/light_switch.ogg");

    public static readonly SoundSpecifier Buzz =
        new SoundPathSpecifier("/Audio/_Velrivo/Nullspace/buzz.ogg");

    public static readonly SoundSpecifier Sparks =
        new SoundPathSpecifier("/Audio/_Velrivo/Nullspace/door_sparks.ogg");

    public static readonly SoundSpecifier Step =
        new SoundCollectionSpecifier("NullspaceStep");

    public static readonly SoundSpecifier Run =
        new SoundCollectionSpecifier("NullspaceRun");

    public static readonly SoundSpecifier Breath =
        new SoundCollectionSpecifier("NullspaceBreath");

    public static readonly SoundSpecifier BreathHeavy =
        new SoundPathSpecifier("/Audio/_Velrivo/Nullspace/breath0.ogg");

    public static readonly SoundSpecifier Heartbeat =
        new SoundPathSpecifier("/Audio/_Velrivo/Nullspace/heartbeat.ogg");

    public static readonly SoundSpecifier Ambient =
        new SoundCollectionSpecifier("NullspaceAmbient");

    public static readonly SoundSpecifier Drone =
        new SoundPathSpecifier("/Audio/_Velrivo/Nullspace/low_drone.ogg");

    public static readonly SoundSpecifier Vent =
        new SoundPathSpecifier("/Audio/_Velrivo/Nullspace/ventilation.ogg");

    public static readonly SoundSpecifier Dread =
        new SoundPathSpecifier("/Audio/_Velrivo/Nullspace/the_dread.ogg");

    public static readonly SoundSpecifier Chase =
        new SoundPathSpecifier("/Audio/_Velrivo/Nullspace/chase.ogg");

    public static readonly SoundSpecifier Hum =
        new SoundPathSpecifier("/Audio/_Velrivo/Nullspace/hum.ogg");
}
