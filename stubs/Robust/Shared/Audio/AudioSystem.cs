// Stand-in for the engine's audio system: Robust.Shared.Audio.Systems. Nothing is heard; each sound is recorded and logged.
using Robust.Shared.Audio.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Map;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;

namespace Robust.Shared.Audio.Systems;

public class SharedAudioSystem : EntitySystem
{
    [Dependency] private readonly IPrototypeManager _prototypes = default!;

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

    /// <summary>Each preset gets an auxiliary effect entity, made once the prototypes are loaded.</summary>
    public override void Initialize()
    {
        base.Initialize();
        foreach (var preset in _prototypes.EnumeratePrototypes<AudioPresetPrototype>())
            Auxiliaries[preset.ID] = EntityManager.Spawn(null);
    }

    /// <summary>
    /// Records the sound. One that does not loop is over at once here; a looping one plays as an entity (holding its
    /// flags and effect) until stopped.
    /// </summary>
    private (EntityUid Entity, AudioComponent Component)? Play(SoundSpecifier? sound, EntityUid source, string where, AudioParams? audioParams)
    {
        if (sound == null)
            return null;
        Played.Add((sound, source));
        Log.Debug($"sound {sound} {where}");
        if (!(audioParams ?? sound.Params).Loop)
            return null;
        var stream = Spawn();
        var audio = AddComp<AudioComponent>(stream);
        audio.Params = audioParams ?? sound.Params;
        return (stream, audio);
    }

    public (EntityUid Entity, AudioComponent Component)? PlayPvs(SoundSpecifier? sound, EntityUid source, AudioParams? audioParams = null)
        => Play(sound, source, $"at {source}", audioParams);

    public (EntityUid Entity, AudioComponent Component)? PlayPvs(SoundSpecifier? sound, EntityCoordinates coordinates, AudioParams? audioParams = null)
        => Play(sound, coordinates.EntityId, $"at {coordinates}", audioParams);

    public (EntityUid Entity, AudioComponent Component)? PlayStatic(SoundSpecifier? sound, Filter playerFilter, EntityCoordinates coordinates, bool recordReplay, AudioParams? audioParams = null)
        => Play(sound, coordinates.EntityId, $"at {coordinates} to {string.Join(", ", playerFilter.Recipients)}", audioParams);

    public (EntityUid Entity, AudioComponent Component)? PlayEntity(SoundSpecifier? sound, Filter playerFilter, EntityUid uid, bool recordReplay, AudioParams? audioParams = null)
        => Play(sound, uid, $"at {uid} to {string.Join(", ", playerFilter.Recipients)}", audioParams);

    /// <summary>Heard by the one player wherever they are.</summary>
    public (EntityUid Entity, AudioComponent Component)? PlayGlobal(SoundSpecifier? sound, ICommonSession recipient, AudioParams? audioParams = null)
        => Play(sound, recipient.AttachedEntity ?? EntityUid.Invalid, $"to {recipient}", audioParams);

    /// <summary>Heard by the entity's player wherever they are.</summary>
    public (EntityUid Entity, AudioComponent Component)? PlayGlobal(SoundSpecifier? sound, EntityUid recipient, AudioParams? audioParams = null)
        => Play(sound, recipient, $"to {recipient}", audioParams);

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
