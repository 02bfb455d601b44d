// Stand-in for the base game's weather: Content.Shared.Weather. A map keeps its weathers and their state; weather reaches tiles that have no anchored roof.
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Prototypes;

namespace Content.Shared.Weather;

[Prototype]
public sealed partial class WeatherPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;
}

public enum WeatherState : byte
{
    Invalid,
    Starting,
    Running,
    Ending,
}

[DataDefinition]
public sealed partial class WeatherData
{
    [DataField]
    public WeatherState State = WeatherState.Running;
}

/// <summary>The weathers of a map.</summary>
[RegisterComponent]
public sealed partial class WeatherComponent : Component
{
    [DataField]
    public Dictionary<ProtoId<WeatherPrototype>, WeatherData> Weather = new();
}

/// <summary>Marks an anchored entity that keeps weather off its tile.</summary>
[RegisterComponent]
public sealed partial class WeatherBlockerComponent : Component;

public class SharedWeatherSystem : EntitySystem
{
    [Dependency] private readonly SharedMapSystem _map = default!;

    /// <summary>Weather reaches a tile with a floor and nothing anchored on it that blocks weather.</summary>
    public bool CanWeatherAffect(EntityUid uid, MapGridComponent grid, TileRef tileRef)
    {
        if (tileRef.Tile.IsEmpty)
            return false;
        var anchored = _map.GetAnchoredEntities((uid, grid), tileRef.GridIndices);
        while (anchored.MoveNext(out var ent))
        {
            if (HasComp<WeatherBlockerComponent>(ent))
                return false;
        }

        return true;
    }
}
