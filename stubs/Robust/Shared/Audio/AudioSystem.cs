// Stand-in for the engine's audio system: Robust.Shared.Audio.Systems. Nothing is heard; each sound is recorded and logged.
using Robust.Shared.GameObjects;

namespace Robust.Shared.Audio.Systems;

public class SharedAudioSystem : EntitySystem
{
    /// <summary>Every sound asked for, in order, with the entity it was played at.</summary>
    public readonly List<(SoundSpecifier Sound, EntityUid Source)> Played = new();

    public void PlayPvs(SoundSpecifier? sound, EntityUid source, AudioParams? audioParams = null)
    {
        if (sound == null)
            return;
        Played.Add((sound, source));
        Log.Debug($"sound {sound} at {source}");
    }

    /// <summary>Played for everyone near the source; the user's own client played it already.</summary>
    public void PlayPredicted(SoundSpecifier? sound, EntityUid source, EntityUid? user, AudioParams? audioParams = null)
        => PlayPvs(sound, source, audioParams);
}
