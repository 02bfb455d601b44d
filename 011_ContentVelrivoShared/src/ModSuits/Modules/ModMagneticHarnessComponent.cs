/*
 * Holds networked, data-driven settings with defaults: slot names, a range, three timings, pull
 * and launch speeds, a catch distance and two sounds.
 */
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent]
public sealed partial class ModMagneticHarnessComponent : Component
{
    /// <summary>
    /// Defaults to two slot names.
    /// </summary>
    [DataField] public List<string> Slots = new() { "back", "suitstorage" };

    [DataField] public float Range = 7f;

    /// <summary>
    /// Delay, PullTime and GiveUpTime default to half a second, one second and four seconds.
    /// </summary>
    [DataField] public TimeSpan Delay = TimeSpan.FromSeconds(0.5f);

    [DataField] public TimeSpan PullTime = TimeSpan.FromSeconds(1f);

    [DataField] public float PullSpeed = 1.2f;

    [DataField] public float LaunchSpeed = 12f;

    [DataField] public TimeSpan GiveUpTime = TimeSpan.FromSeconds(4f);

    [DataField] public float CatchDistance = 0.6f;

    /// <summary>
    /// Its volume is 4 lower than the default audio parameters.
    /// </summary>
    [DataField] public SoundSpecifier LaunchSound =
        new SoundPathSpecifier("/Audio/_Velrivo/Items/Modsuit/gravhit.ogg", AudioParams.Default.WithVolume(-4f));

    [DataField] public SoundSpecifier CatchSound =
        new SoundPathSpecifier("/Audio/Items/Handcuffs/cuff_end.ogg");
}
