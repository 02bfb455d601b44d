// Stand-in for the base game's server anomalies: Content.Server.Anomaly (pulses, spawning points, research value; the entity-spawning effect).
namespace Content.Server.Anomaly
{
    using Content.Shared.Anomaly;
    using Content.Shared.Anomaly.Components;
    using Content.Shared.Maps;
    using Robust.Shared.Map;
    using Robust.Shared.Map.Components;
    using Robust.Shared.Random;

    public sealed class AnomalySystem : EntitySystem
    {
        [Dependency] private readonly IRobustRandom _random = default!;
        [Dependency] private readonly SharedTransformSystem _transform = default!;
        [Dependency] private readonly SharedMapSystem _map = default!;
        [Dependency] private readonly TurfSystem _turf = default!;

        /// <summary>Raises a pulse at the anomaly's stability and severity.</summary>
        public void DoAnomalyPulse(EntityUid uid, AnomalyComponent? component = null)
        {
            if (!Resolve(uid, ref component))
                return;
            // Only raises the pulse event here: unlike the game's anomaly system, this stub
            // schedules no next pulse, plays no pulse sound, and fixes the power modifier at 1,
            // where the game takes it from the anomaly's current behavior.
            var ev = new AnomalyPulseEvent(uid, component.Stability, component.Severity, 1f);
            RaiseLocalEvent(uid, ref ev, true);
        }

        /// <summary>Research points a second: more the more severe the anomaly.</summary>
        public int GetAnomalyPointValue(EntityUid uid, AnomalyComponent? component = null)
            => Resolve(uid, ref component, false) ? (int)(100 * (1 + component.Severity)) : 0;

        /// <summary>Free, unblocked floor tiles of the anomaly's grid within the settings' range, widened by the margins.</summary>
        public List<TileRef>? GetSpawningPoints(EntityUid uid, float stability, float severity, AnomalySpawnSettings settings, float powerModifier = 1f)
        {
            var xform = Transform(uid);
            if (xform.GridUid is not { } gridUid || !TryComp<MapGridComponent>(gridUid, out var grid))
                return null;
            var center = _map.TileIndicesFor(gridUid, grid, xform.Coordinates);
            var range = settings.MaxRange + Math.Max(stability, severity);
            var points = new List<TileRef>();
            foreach (var (indices, tile) in grid.Tiles)
            {
                var distance = (indices - center).Length;
                if (tile.IsEmpty || distance < settings.MinRange || distance > range)
                    continue;
                var tileRef = new TileRef(gridUid, indices, tile);
                if (!_turf.IsTileBlocked(tileRef, Content.Shared.Physics.CollisionGroup.Impassable))
                    points.Add(tileRef);
            }
            _random.Shuffle(points);
            return points;
        }
    }
}

namespace Content.Server.Anomaly.Components
{
    /// <summary>A machine that studies an anomaly for research points.</summary>
    [RegisterComponent]
    public sealed partial class AnomalyVesselComponent : Component
    {
        [DataField]
        public EntityUid? Anomaly;

        [DataField]
        public float PointMultiplier = 1;
    }
}

namespace Content.Server.Anomaly.Effects
{
    using Content.Shared.Anomaly.Components;
    using Content.Shared.Anomaly.Effects.Components;
    using Robust.Shared.Random;

    /// <summary>Spawns an anomaly's entries around it when it pulses.</summary>
    public sealed class EntityAnomalySystem : EntitySystem
    {
        [Dependency] private readonly AnomalySystem _anomaly = default!;
        [Dependency] private readonly SharedMapSystem _map = default!;
        [Dependency] private readonly IRobustRandom _random = default!;

        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<EntitySpawnAnomalyComponent, AnomalyPulseEvent>(OnPulse);
        }

        private void OnPulse(Entity<EntitySpawnAnomalyComponent> ent, ref AnomalyPulseEvent args)
        {
            foreach (var entry in ent.Comp.Entries)
            {
                if (!entry.Settings.SpawnOnPulse || entry.Spawns.Count == 0
                    || _anomaly.GetSpawningPoints(ent, args.Stability, args.Severity, entry.Settings) is not { } points)
                    continue;
                var amount = Math.Min(points.Count, _random.Next(entry.Settings.MinAmount, entry.Settings.MaxAmount + 1));
                for (var i = 0; i < amount; i++)
                    Spawn(_random.Pick(entry.Spawns), _map.ToCenterCoordinates(points[i], Comp<Robust.Shared.Map.Components.MapGridComponent>(points[i].GridUid)));
            }
        }
    }
}
