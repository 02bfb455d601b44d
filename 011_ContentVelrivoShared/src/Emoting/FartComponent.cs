/*
 * Holds per-entity data for a gas-related emote: a cooldown, the gas kind and amount, sounds, a
 * spawned prototype, throw distance and screen-shake values. Only NextFart, Inhaled and Buttless
 * are sent to clients through generated component state.
 */
using Content.Shared.Atmos;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;

namespace Content.Velrivo.Shared.Emoting;

[RegisterComponent, AutoGenerateComponentPause]
[NetworkedComponent, AutoGenerateComponentState]
public sealed partial class FartComponent : Component
{
    [DataField]
    public TimeSpan Cooldown = TimeSpan.FromMinutes(1);

    /// <summary>
    /// Serialized as an offset from current game time and shifted while the entity is paused, so a
    /// saved or paused entity keeps the wait it had left.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer))]
    [AutoNetworkedField, AutoPausedField]
    public TimeSpan NextFart;

    [DataField]
    public Gas Gas = Gas.Ammonia;

    [DataField]
    public float Moles = 5f;

    [DataField]
    public float SuperFartMolesMultiplier = 2f;

    /// <summary>
    /// Other fields are not in generated state, so clients see only their prototype values.
    /// </summary>
    [DataField, AutoNetworkedField]
    public bool Inhaled;

    [DataField]
    public SoundSpecifier FartSound = new SoundCollectionSpecifier("Fart");

    [DataField]
    public SoundSpecifier InhaleSound = new SoundCollectionSpecifier("FartInhale");

    [DataField]
    public SoundSpecifier SuperFartSound = new SoundCollectionSpecifier("SuperFart");

    [DataField]
    public EntProtoId ButtPrototype = "Butt";

    [DataField]
    public float ButtThrowDistance = 2f;

    [DataField, AutoNetworkedField]
    public bool Buttless;

    [DataField]
    public float ShakeRange = 10f;

    [DataField]
    public float SuperFartShakeIntensity = 0.75f;

    [DataField]
    public float BibleSmiteShakeIntensity = 1.5f;

    [DataField]
    public float BibleSmiteRange = 0.4f;

    [DataField]
    public SoundSpecifier BibleSmiteSound = new SoundPathSpecifier("/Audio/_Velrivo/Effects/thunder_clap.ogg");
}
