// Stand-in for the base game's server silicon laws: Content.Server.Silicons.Laws. Nothing is sent; each notice is recorded and logged.
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;

namespace Content.Server.Silicons.Laws;

public sealed class SiliconLawSystem : EntitySystem
{
    [Dependency] private readonly SharedAudioSystem _audio = default!;

    /// <summary>Every entity told that its laws changed, in order.</summary>
    public readonly List<EntityUid> Notified = new();

    /// <summary>Tells the entity's player that the laws changed, with the sound.</summary>
    public void NotifyLawsChanged(EntityUid uid, SoundSpecifier? cue = null)
    {
        Notified.Add(uid);
        Log.Info($"{ToPrettyString(uid)}: laws updated");
        _audio.PlayGlobal(cue, uid);
    }
}
