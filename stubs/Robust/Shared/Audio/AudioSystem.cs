// Stand-in for the engine's audio system: Robust.Shared.Audio.Systems. Nothing is heard; each sound is recorded and logged.
using Robust.Shared.Audio.Components;
using Robust.Shared.GameObjects;

namespace Robust.Shared.Audio.Systems;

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

    /// <summary>Every sound asked for, in order, with the entity it was played at.</summary>
    public readonly List<(SoundSpecifier Sound, EntityUid Source)> Played = new();

    /// <summary>A sound that does not loop is over at once here; a looping one plays as an entity until stopped.</summary>
    public (EntityUid Entity, AudioComponent Component)? PlayPvs(SoundSpecifier? sound, EntityUid source, AudioParams? audioParams = null)
    {
        if (sound == null)
            return null;
        Played.Add((sound, source));
        Log.Debug($"sound {sound} at {source}");
        if (!(audioParams ?? sound.Params).Loop)
            return null;
        var stream = Spawn();
        return (stream, AddComp<AudioComponent>(stream));
    }

    /// <summary>Played for the recipient's player alone, wherever they are.</summary>
    public void PlayGlobal(SoundSpecifier? sound, EntityUid recipient, AudioParams? audioParams = null)
        => PlayPvs(sound, recipient, audioParams);

    /// <summary>Played for the recipient's player alone, at the coordinates.</summary>
    public void PlayStatic(SoundSpecifier? sound, EntityUid recipient, Robust.Shared.Map.EntityCoordinates coordinates, AudioParams? audioParams = null)
        => PlayPvs(sound, recipient, audioParams);

    /// <summary>Played for everyone near the source; the user's own client played it already.</summary>
    public (EntityUid Entity, AudioComponent Component)? PlayPredicted(SoundSpecifier? sound, EntityUid source, EntityUid? user, AudioParams? audioParams = null)
        => PlayPvs(sound, source, audioParams);

    /// <summary>Ends a playing sound; gives null, for the caller to keep as its stream.</summary>
    public EntityUid? Stop(EntityUid? uid, AudioComponent? component = null)
    {
        if (HasComp<AudioComponent>(uid))
            QueueDel(uid);
        return null;
    }
}
