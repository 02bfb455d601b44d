// Stand-in for the base game's game rules and station events: Content.Server.GameTicking.Rules, Content.Server.StationEvents.
using System.Diagnostics.CodeAnalysis;
using Content.Server.Station.Systems;
using Content.Shared.GameTicking.Components;
using Content.Shared.Station.Components;
using Robust.Shared.Map;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;

namespace Content.Server.GameTicking.Rules
{
    /// <summary>Calls <see cref="Started"/> when a rule entity with <typeparamref name="T"/> starts.</summary>
    public abstract class GameRuleSystem<T> : EntitySystem where T : IComponent
    {
        [Dependency] protected readonly IPrototypeManager PrototypeManager = default!;
        [Dependency] protected readonly IRobustRandom RobustRandom = default!;

        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<T, GameRuleStartedEvent>(OnStarted);
        }

        private void OnStarted(EntityUid uid, T component, GameRuleStartedEvent args)
        {
            if (TryComp(uid, out GameRuleComponent? rule))
                Started(uid, component, rule, args);
        }

        protected virtual void Started(EntityUid uid, T component, GameRuleComponent gameRule, GameRuleStartedEvent args) { }
    }
}

namespace Content.Server.StationEvents.Components
{
    /// <summary>Marks a game rule as a station event.</summary>
    [RegisterComponent]
    public sealed partial class StationEventComponent : Component;
}

namespace Content.Server.StationEvents.Events
{
    using Content.Server.GameTicking.Rules;

    /// <summary>A game rule that happens to a station: finds the station and places on it.</summary>
    public abstract class StationEventSystem<T> : GameRuleSystem<T> where T : IComponent
    {
        [Dependency] private readonly StationSystem _station = default!;

        protected bool TryGetRandomStation([NotNullWhen(true)] out EntityUid? station, Func<EntityUid, bool>? filter = null)
        {
            var stations = _station.GetStations().Where(s => filter?.Invoke(s) ?? true).ToList();
            station = stations.Count > 0 ? RobustRandom.Pick(stations) : null;
            return station != null;
        }

        /// <summary>A random floor tile on one of the station's grids that nothing impassable stands on.</summary>
        protected bool TryFindRandomTileOnStation(Entity<StationDataComponent> station, out Vector2i tile, out EntityUid targetGrid, out EntityCoordinates targetCoords)
        {
            tile = default;
            targetGrid = EntityUid.Invalid;
            targetCoords = EntityCoordinates.Invalid;
            var candidates = station.Comp.Grids
                .Where(g => TryComp(g, out Robust.Shared.Map.Components.MapGridComponent? _))
                .SelectMany(g => _station.OpenTiles(g).Select(t => (Grid: g, Tile: t)))
                .ToList();
            if (candidates.Count == 0)
                return false;

            (targetGrid, tile) = RobustRandom.Pick(candidates);
            targetCoords = new EntityCoordinates(targetGrid, tile.X + 0.5f, tile.Y + 0.5f);
            return true;
        }
    }
}

namespace Content.Server.Station.Systems
{
    using Content.Shared.Maps;
    using Content.Shared.Physics;
    using Robust.Shared.Map.Components;

    /// <summary>The server's stations: their open tiles.</summary>
    public sealed class StationSystem : Content.Shared.Station.SharedStationSystem
    {
        [Dependency] private readonly TurfSystem _turf = default!;

        public IEnumerable<Vector2i> OpenTiles(EntityUid grid)
        {
            var comp = Comp<MapGridComponent>(grid);
            return comp.Tiles.Where(t => !t.Value.IsEmpty && !_turf.IsTileBlocked(grid, t.Key, CollisionGroup.Impassable, comp))
                .Select(t => t.Key).ToList();
        }
    }
}
