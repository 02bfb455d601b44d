using Content.Shared.Whitelist;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Map;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Analyzers;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState(false)]
public sealed partial class ModKinesisModuleComponent: Component
{
    /// <summary>
    /// The holder of the mod's module.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? User;

    /// <summary>
    /// Entities that can't be grabbed.
    /// </summary>
    [DataField]
    public EntityWhitelist? Blacklist;

    /// <summary>
    /// Minimum velocity at which the module can throw.
    /// </summary>
    [DataField]
    public float ThrowThreshold = 1.5f;

    /// <summary>
    /// Sound played when the held entity is thrown.
    /// </summary>
    [DataField]
    public SoundSpecifier ThrowSound = new SoundPathSpecifier("/Audio/Weapons/soup.ogg", AudioParams.Default.WithVolume(5f));

    /// <summary>
    /// The stream played while holding an entity.
    /// </summary>
    [ViewVariables]
    public EntityUid? HoldStream;

    /// <summary>
    /// Maximum distance between <see cref="User"/> and the object being dragged.
    /// </summary>
    [DataField]
    public float Range = 8f;

    /// <summary>
    /// Maximum volume gain in decibels (dB) at minimum proximity of hold.
    /// </summary>
    [DataField]
    public float Gain = 4;

    /// <summary>
    /// The multiplier formula used for indicating how much speed the module will have based on the object's mass.
    /// </summary>
    [DataField]
    public float MassSpeedFactor = 40f;

    /// <summary>
    /// Minimal attainable speed to move a unit in tile amount every second
    /// </summary>
    [DataField]
    public float MinSpeed = 0.6f;

    /// <summary>
    /// The maximum attainable speed to move a unit in tile amount every second
    /// </summary>
    [DataField]
    public float MaxSpeed = 6f;

    /// <summary>
    /// Sound played while <see cref="Held"/> is not null.
    /// </summary>
    [DataField]
    public SoundSpecifier HoldSound = new SoundPathSpecifier("/Audio/Weapons/weoweo.ogg", AudioParams.Default.WithLoop(true).WithVolume(-8f));

    /// <summary>
    /// The holded entity by kinesis module.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? Held;

    /// <summary>
    /// Map position that the held entity is dragged toward. It is neither a data field nor an
    /// auto-networked field, so prototypes cannot set it and the generated component state does not
    /// carry it. The server and each client keep their own value, and it starts as null. Like
    /// HoldStream, it is only exposed for runtime inspection.
    /// </summary>
    [ViewVariables]
    public MapCoordinates? Cursor;

    /// <summary>
    /// Throw power multiplier.
    /// </summary>
    [DataField]
    public float GrabPower = 10f;
}
