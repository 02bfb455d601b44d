using Content.Shared.Mobs;
using Content.Shared.Mobs.Systems;
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.MisandryBox.Smites;

/// <summary>
/// Strikes an entity with lightning: thunder at it, an overlay on its player's screen, and death
/// when asked.
/// </summary>
public sealed class ThunderstrikeSystem : EntitySystem
{
    [Dependency] private readonly SharedAudioSystem _audio = default!;
    [Dependency] private readonly MobStateSystem _mobState = default!;

    private static readonly SoundSpecifier Thunder = new SoundPathSpecifier("/Audio/_Velrivo/Effects/thunder_clap.ogg");

    /// <param name="overlay">Texture shown on the struck player's screen, if any.</param>
    public void Smite(EntityUid target, bool kill = true, SoundSpecifier? sound = null, string? overlay = null)
    {
        _audio.PlayPvs(sound ?? Thunder, target);

        if (overlay != null)
            RaiseNetworkEvent(new ThunderstrikeOverlayEvent(overlay), target);

        if (kill)
            _mobState.ChangeMobState(target, MobState.Dead);
    }
}

/// <summary>
/// Sent to a struck player: the texture to flash over their screen.
/// </summary>
[Serializable, NetSerializable]
public sealed class ThunderstrikeOverlayEvent(string texture) : EntityEventArgs
{
    public readonly string Texture = texture;
}
