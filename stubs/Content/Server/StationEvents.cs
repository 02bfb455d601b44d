// Stand-in for the base game's station events: Content.Server.StationEvents (the event manager, the station event rule base and its component).
using System.Diagnostics.CodeAnalysis;
using Content.Server.GameTicking;
using Content.Server.Station.Systems;
using Content.Server.StationEvents.Components;
using Content.Shared.EntityTable.EntitySelectors;
using Content.Shared.GameTicking.Components;
using Content.Shared.Station.Components;
using Robust.Server.Player;
using Robust.Shared.Map;
using Robust.Shared.Prototypes;

namespace Content.Server.StationEvents.Components
{
    /// <summary>On a game rule that is a station event: how often it is picked, when it may run and how often.</summary>
    [RegisterComponent]
    public sealed partial class StationEventComponent : Component
    {
        [DataField]
        public float Weight = 1f;

        [DataField]
        public string EventType = "";

        [DataField]
        public int? MaxOccurrences;

        /// <summary>Round time before which it is not picked.</summary>
        [DataField]
        public TimeSpan EarliestStart;

        /// <summary>Time after it ran before it may run again.</summary>
        [DataField]
        public TimeSpan ReoccurrenceDelay;
    }
}

namespace Content.Server.StationEvents
{
    /// <summary>Knows which station event rules may run now.</summary>
    public sealed class EventManagerSystem : EntitySystem
    {
        [Dependency] private readonly IComponentFactory _factory = default!;
        [Dependency] private readonly IPlayerManager _players = default!;
        [Dependency] private readonly IPrototypeManager _prototypes = default!;
        [Dependency] private readonly GameTicker _ticker = default!;

        /// <summary>Multiplies how fast events come.</summary>
        [ViewVariables]
        public float EventSpeedup = 1f;

        /// <summary>Added to the player count that events are weighed by.</summary>
        [ViewVariables]
        public int PlayerCountBias;

        /// <summary>
        /// The station event rules whose player minimum and occurrence limit are met and, unless timings
        /// are ignored, whose earliest start (scaled) and reoccurrence delay have passed. The overrides
        /// stand for the rule's limit and for the time since it last ran.
        /// </summary>
        public Dictionary<EntityPrototype, StationEventComponent> AvailableEvents(bool ignoreTimings = false,
            int? maxOccurrencesOverride = null,
            TimeSpan? sinceLastRunOverride = null,
            float earliestStartModifier = 1f)
        {
            var players = _players.PlayerCount + PlayerCountBias;
            var now = _ticker.RoundDuration();
            var result = new Dictionary<EntityPrototype, StationEventComponent>();
            foreach (var proto in _prototypes.EnumeratePrototypes<EntityPrototype>())
            {
                if (proto.Abstract || !proto.TryGetComponent<StationEventComponent>(out var ev, _factory))
                    continue;
                if (proto.TryGetComponent<GameRuleComponent>(out var rule, _factory) && rule.MinPlayers > players)
                    continue;

                var runs = _ticker.AllPreviousGameRules.Where(r => r.RuleId == proto.ID).ToList();
                if (runs.Count >= (maxOccurrencesOverride ?? ev.MaxOccurrences ?? int.MaxValue))
                    continue;
                if (!ignoreTimings && now < ev.EarliestStart * earliestStartModifier)
                    continue;
                if (!ignoreTimings && runs.Count > 0 && (sinceLastRunOverride ?? now - runs[^1].Time) < ev.ReoccurrenceDelay)
                    continue;

                result[proto] = ev;
            }

            return result;
        }

        /// <summary>Those of the available events that the table names; false when none is.</summary>
        public bool TryBuildLimitedEvents(EntityTableSelector limitedEventsTable,
            Dictionary<EntityPrototype, StationEventComponent> availableEvents,
            [NotNullWhen(true)] out Dictionary<EntityPrototype, StationEventComponent>? limitedEvents)
        {
            var ids = limitedEventsTable.GetSpawns().Select(id => id.Id).ToHashSet();
            limitedEvents = availableEvents.Where(e => ids.Contains(e.Key.ID)).ToDictionary();
            if (limitedEvents.Count > 0)
                return true;
            limitedEvents = null;
            return false;
        }
    }
}

namespace Content.Server.StationEvents.Events
{
    using Content.Server.GameTicking.Rules;

    /// <summary>A game rule that happens to a station: finds the station and places on it.</summary>
    public abstract class StationEventSystem<T> : GameRuleSystem<T> where T : IComponent
    {
        [Dependency] protected readonly Robust.Shared.Audio.Systems.SharedAudioSystem Audio = default!;
        [Dependency] protected readonly IPrototypeManager PrototypeManager = default!;
        [Dependency] protected readonly StationSystem StationSystem = default!;

        protected bool TryGetRandomStation([NotNullWhen(true)] out EntityUid? station, Func<EntityUid, bool>? filter = null)
        {
            var stations = StationSystem.GetStations().Where(s => filter?.Invoke(s) ?? true).ToList();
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
                .SelectMany(g => StationSystem.OpenTiles(g).Select(t => (Grid: g, Tile: t)))
                .ToList();
            if (candidates.Count == 0)
                return false;

            (targetGrid, tile) = RobustRandom.Pick(candidates);
            targetCoords = new EntityCoordinates(targetGrid, tile.X + 0.5f, tile.Y + 0.5f);
            return true;
        }
    }
}
