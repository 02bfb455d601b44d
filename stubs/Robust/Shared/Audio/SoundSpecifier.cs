// Stand-in for the engine's sound references and audio presets: Robust.Shared.Audio.
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Robust.Shared.Audio;

[Serializable, NetSerializable, DataDefinition]
public partial record struct AudioParams
{
    public static readonly AudioParams Default = new();

    [DataField] public float Volume { get; set; }
    [DataField] public float Pitch { get; set; } = 1f;
    [DataField] public float? Variation { get; set; }

    public AudioParams() { }

    public AudioParams(float volume, float pitch = 1f, float? variation = null)
    {
        Volume = volume;
        Pitch = pitch;
        Variation = variation;
    }

    public AudioParams WithVolume(float volume) => this with { Volume = volume };
    public AudioParams WithVariation(float? variation) => this with { Variation = variation };

    [DataField] public float ReferenceDistance { get; set; } = 1f;
    [DataField] public float RolloffFactor { get; set; } = 1f;
    [DataField] public float MaxDistance { get; set; } = 20f;
    [DataField] public bool Loop { get; set; }

    public AudioParams WithPitchScale(float pitch) => this with { Pitch = pitch };
    public AudioParams AddVolume(float volume) => this with { Volume = Volume + volume };
    public AudioParams WithReferenceDistance(float distance) => this with { ReferenceDistance = distance };
    public AudioParams WithRolloffFactor(float rolloff) => this with { RolloffFactor = rolloff };
    public AudioParams WithMaxDistance(float distance) => this with { MaxDistance = distance };
    public AudioParams WithLoop(bool loop) => this with { Loop = loop };
}

/// <summary>
/// A sound to play. YAML: a plain path gives a <see cref="SoundPathSpecifier"/>; a mapping with
/// <c>path</c> or <c>collection</c>, and optional <c>params</c>, gives the matching kind.
/// </summary>
[Serializable, NetSerializable]
public abstract class SoundSpecifier
{
    public AudioParams Params { get; set; } = AudioParams.Default;
}

[Serializable, NetSerializable]
public sealed class SoundPathSpecifier : SoundSpecifier
{
    /// <summary>
    /// Path is a plain string here, where the engine keeps a ResPath, so no path normalisation or
    /// checks happen when one is built.
    /// </summary>
    public string Path { get; }

    public SoundPathSpecifier(string path, AudioParams? @params = null)
    {
        Path = path;
        Params = @params ?? AudioParams.Default;
    }

    public override string ToString() => $"SoundPathSpecifier({Path})";
}

[Serializable, NetSerializable]
public sealed class SoundCollectionSpecifier : SoundSpecifier
{
    public string Collection { get; }

    public SoundCollectionSpecifier(string collection, AudioParams? @params = null)
    {
        Collection = collection;
        Params = @params ?? AudioParams.Default;
    }

    public override string ToString() => $"SoundCollectionSpecifier({Collection})";
}

[Robust.Shared.Prototypes.Prototype]
public sealed partial class AudioPresetPrototype : Robust.Shared.Prototypes.IPrototype
{
    /// <summary>
    /// Only the ID is kept; the engine's preset prototype also carries its reverb settings, none of
    /// which exist in this stub.
    /// </summary>
    [IdDataField]
    public string ID { get; private set; } = default!;
}
