/*
 * Holds per-entity data only: two networked counters, prototype-set tile, weather and reduction
 * settings, and unserialized runtime tracking fields.
 */
using Content.Shared.Weather;
using Robust.Shared.Audio;
using Robust.Shared.GameStates;
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState(false, false, false)]
public sealed partial class ModAshCoatComponent : Component
{
    /// <summary>
    /// Only this field and Layers are auto-networked, so clients receive just these two values.
    /// </summary>
    [DataField, AutoNetworkedField]
    public int MaxLayers = 10;

    [DataField, AutoNetworkedField]
    public int Layers;

    [DataField]
    public List<string> AccretionTilePrefixes = new();

    [DataField]
    public List<string> KeepTilePrefixes = new();

    [DataField]
    public List<ProtoId<WeatherPrototype>> AccretionWeather = new();

    [DataField]
    public TimeSpan WeatherInterval = TimeSpan.FromSeconds(2f);

    [DataField]
    public Dictionary<string, float> LayerReductions = new();

    [DataField]
    public float LayerExplosionCoefficient = 0.03f;

    /// <summary>
    /// This field and the two below are not DataFields, so they are not read from prototypes and
    /// start null or zero on each new component.
    /// </summary>
    [ViewVariables]
    public Vector2i? LastTile;

    [ViewVariables]
    public EntityUid? LastGrid;

    [ViewVariables]
    public TimeSpan NextWeatherLayer;

    [DataField]
    public float FullSpeedModifier = 1.1f;

    [DataField]
    public SoundSpecifier FullSound = new SoundPathSpecifier("/Audio/Effects/sparks1.ogg");
}
