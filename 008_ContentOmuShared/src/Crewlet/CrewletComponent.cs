/*
 * Holds per-entity crewlet data: an owner and template entity with names, plus tuning for scale,
 * fixtures, damage, tags, language, a timed melt with jitter, spawned effects and a pitched,
 * reverbed wail.
 */
using System.Numerics;
using Content.Shared._EinsteinEngines.Language;
using Content.Shared.Damage.Prototypes;
using Content.Shared.Tag;
using Robust.Shared.Audio;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Omu.Shared.Crewlet;

[RegisterComponent]
[NetworkedComponent]
[AutoGenerateComponentState]
public sealed partial class CrewletComponent : Component
{
    [DataField]
    public EntityUid? CrewletOwner;

    [DataField]
    public EntityUid? Template;

    [DataField]
    public string TemplateName = string.Empty;

    [DataField]
    public string CallName = string.Empty;

    /// <summary>
    /// Only this field carries AutoNetworkedField, so Scale is the one value clients receive
    /// through the generated component state; every other field here stays out of it.
    /// </summary>
    [DataField, AutoNetworkedField]
    public Vector2 Scale = new(0.55f, 0.55f);

    [DataField]
    public float FixtureScale = 0.85f;

    [DataField]
    public ProtoId<DamageModifierSetPrototype> DamageModifierSet = "CrewletProtection";

    /// <summary>
    /// The initializer runs per instance, so each component starts with its own one-entry list
    /// unless data overrides it.
    /// </summary>
    [DataField]
    public List<ProtoId<TagPrototype>> Tags = new() { "DoorBumpOpener" };

    [DataField]
    public ProtoId<LanguagePrototype> Language = "TauCetiBasic";

    [DataField]
    public TimeSpan MeltDelay = TimeSpan.FromSeconds(10);

    [DataField]
    public float JitterAmplitude = 80f;

    [DataField]
    public float JitterFrequency = 8f;

    [DataField]
    public EntProtoId ThroesEffect = "CrewletThroes";

    [DataField]
    public EntProtoId MeltEffect = "CrewletMelt";

    [DataField]
    public float WailPitch = 0.35f;

    [DataField]
    public float WailVolume = 5f;

    [DataField]
    public ProtoId<AudioPresetPrototype> WailReverb = "CrewletWail";
}
