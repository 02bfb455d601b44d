// Stand-in for the base game's map selection: Content.Server.Maps.
using Robust.Shared.Prototypes;

namespace Content.Server.Maps;

[Prototype("gameMap")]
public sealed class GameMapPrototype : IPrototype
{
    [IdDataField] public string ID { get; private set; } = default!;
}

public interface IGameMapManager
{
    GameMapPrototype? GetSelectedMap();
    void SelectMap(string gameMap);
}

/// <summary>Keeps the map chosen for the round.</summary>
public sealed class GameMapManager : IGameMapManager
{
    [Dependency] private readonly IPrototypeManager _prototypes = default!;

    private GameMapPrototype? _selected;

    public GameMapPrototype? GetSelectedMap() => _selected;

    public void SelectMap(string gameMap) => _selected = _prototypes.Index<GameMapPrototype>(gameMap);
}
