/*
 * Holds the settings and state for an autosurgeon with several surgery entries: a used flag synced
 * to clients, a one-time-use switch, a 15-second default do-after, a looping sound and the entry
 * list.
 */
using Robust.Shared.Audio;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Analyzers;

namespace Content.Velrivo.Shared.Autosurgeon;

/// <summary>
/// This is used for an autosurgeon that holds multiple surgery entries.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class AutoSurgeonMultipleComponent : Component
{
    [DataField, AutoNetworkedField]
    public bool Used;

    [DataField]
    public bool OneTimeUse = true;

    /// <summary>
    /// Has no DataField, so it is not read from prototypes.
    /// </summary>
    [ViewVariables]
    public EntityUid? ActiveSound;

    [DataField]
    public TimeSpan DoAfterTime = TimeSpan.FromSeconds(15);

    /// <summary>
    /// WithLoop(true) makes the sound repeat until it is stopped.
    /// </summary>
    [DataField]
    public SoundSpecifier? Sound = new SoundPathSpecifier(
        "/Audio/_Velrivo/Machines/autosurgeon.ogg",
        AudioParams.Default.WithLoop(true));

    [DataField]
    public List<AutoSurgeonEntry> Entries = new();
}
