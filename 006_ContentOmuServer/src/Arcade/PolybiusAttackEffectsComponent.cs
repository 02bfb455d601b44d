/*
 * Holds the per-entity settings and timers for the Polybius attack effects: min and max ranges and
 * next-due times for freezes and unlocks, timing for lines, and the localization ids, datasets and
 * sounds these effects use. Only PolybiusAttackEffectsSystem may access its members. The three
 * next-time fields are serialized as offsets from game time and are shifted while the entity is
 * paused.
 */
using Content.Shared.Dataset;
using Content.Shared.Humanoid.Prototypes;
using Robust.Shared.Audio;
using Robust.Shared.GameStates;
using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;

namespace Content.Omu.Server.Arcade;

[RegisterComponent, Access(typeof(PolybiusAttackEffectsSystem)), AutoGenerateComponentPause]
public sealed partial class PolybiusAttackEffectsComponent : Component
{
    /// <summary>
    /// Neither this nor LineInterval is a DataField, so neither is read from prototypes or saved.
    /// </summary>
    public bool LinesArePublic = false;
    public TimeSpan LineInterval; // This is a regular interval between lines

    /// <summary>
    /// TimeOffsetSerializer stores this relative to current game time, and AutoPausedField has the
    /// generated pause handler push it forward by the paused duration.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField]
    public TimeSpan NextLineTime = TimeSpan.Zero;

    /// <summary>
    /// The four freeze bounds are required and have no defaults, so a prototype that omits any of
    /// them fails to load.
    /// </summary>
    [DataField(required: true)]
    public TimeSpan MaxTimeBetweenFreezes;

    [DataField(required: true)]
    public TimeSpan MinTimeBetweenFreezes;

    [DataField(required: true)]
    public TimeSpan MaxFreezeDuration;

    [DataField(required: true)]
    public TimeSpan MinFreezeDuration;

    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField]
    public TimeSpan NextFreezeTime = TimeSpan.Zero;

    [DataField]
    public EntProtoId BlackoutEffect = "StatusEffectVoodooBlindness";

    [DataField]
    public LocId DiagnosticStart = "polybius-silicon-diagnostic-start";

    [DataField]
    public LocId DiagnosticEnd = "polybius-silicon-diagnostic-end";

    [DataField]
    public ProtoId<LocalizedDatasetPrototype> Diagnostics = "PolybiusDiagnostics";

    [DataField]
    public SoundSpecifier DiagnosticSound = new SoundCollectionSpecifier("sparks");

    [DataField]
    public LocId ParanoiaStart = "polybius-paranoia-start";

    [DataField]
    public LocId ParanoiaEnd = "polybius-paranoia-end";

    [DataField]
    public ProtoId<LocalizedDatasetPrototype> Paranoia = "PolybiusParanoia";

    /// <summary>
    /// Empty by default, so no species has an entry unless a prototype supplies one.
    /// </summary>
    [DataField]
    public Dictionary<ProtoId<SpeciesPrototype>, ProtoId<LocalizedDatasetPrototype>> SpeciesParanoia = new();

    [DataField]
    public int SpeciesLines = 2;

    [DataField]
    public int MiddleLines = 3;

    /// <summary>
    /// A runtime-only queue with no DataField, so it is not saved and starts empty after loading.
    /// </summary>
    public readonly Queue<string> PendingLines = new();

    [DataField]
    public LocId UnlockPopup = "polybius-silicon-unlock-popup";

    [DataField]
    public LocId StationAiIntruderPopup = "polybius-ai-intruder-popup";

    [DataField]
    public SoundSpecifier StationAiIntruderSound = new SoundPathSpecifier("/Audio/Machines/Nuke/angry_beep.ogg")
    {
        Params = AudioParams.Default.WithVolume(-5f),
    };

    [DataField]
    public SoundSpecifier UnlockSound = new SoundPathSpecifier("/Audio/Machines/door_lock_off.ogg")
    {
        Params = AudioParams.Default.WithVolume(-5f),
    };

    /// <summary>
    /// The unlock bounds are required like the freeze bounds, and NextUnlockTime follows the same
    /// offset and pause handling as NextFreezeTime.
    /// </summary>
    [DataField(required: true)]
    public TimeSpan MaxTimeBetweenUnlocks;

    [DataField(required: true)]
    public TimeSpan MinTimeBetweenUnlocks;

    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField]
    public TimeSpan NextUnlockTime = TimeSpan.Zero;
}
